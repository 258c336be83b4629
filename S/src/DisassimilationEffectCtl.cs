/*
 * Attaches a buff icon to a transform. Create instantiates the effect, loads the sprite named
 * "Icon/Icon@DE_" plus the buff name into the "Spt" child, offsets that child along local z by 0.8
 * of size, and parents the effect to bind. Update resets the sprite's world rotation to zero every
 * frame, so the icon stays unrotated however bind turns.
 */
using UnityEngine;

public class DisassimilationEffectCtl : MonoBehaviour
{
    public DisassimilationEffectCtl()
    {
    }

    public SpriteRenderer spriteRender
    {
        get;
        private set;
    }
    public OrderHelp orderHelp
    {
        get;
        private set;
    }
    public AutoOrder autoOrder
    {
        get;
        private set;
    }

    void Awake()
    {
        spriteRender = transform.Find("Spt").GetComponent<SpriteRenderer>();
        autoOrder = transform.Find("Spt").GetComponent<AutoOrder>();
        orderHelp = transform.Find("Spt").GetComponent<OrderHelp>();
    }

    void Update()
    {
        spriteRender.transform.eulerAngles = Vector3.zero;
    }

    public static DisassimilationEffectCtl Create(string buffName, Transform bind, float size)
    {
        DisassimilationEffectCtl _dis = Game.Instantiate<DisassimilationEffectCtl>(Game.EObj("DisassimilationEffect"));
        _dis.spriteRender.sprite = Game.Spt("Icon/Icon@DE_" + buffName);
        _dis.spriteRender.transform.localPosition = new Vector3(0.0f, 0.0f, size * 0.8f);
        GameHelp.SetAbsParent(_dis.transform, bind);

        return _dis;
    }
}
