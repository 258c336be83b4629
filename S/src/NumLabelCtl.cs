/*
 * Spawns floating UI text labels pinned to a world position. Create instantiates the object
 * Game.UIObj returns for "NumLabel/NumLabel" plus labelName and places it under the UI parent
 * through UIBindCtl. Update re-places the label every frame with an extra screen offset. Fadout
 * labels drift along a decaying force, sink ever faster, then fade and destroy themselves;
 * CustomControl labels only track their position and leave the rest to the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumLabelCtl : MonoScriptBase
{
    public enum TYPE
    {
        Fadout,
        CustomControl,
    }

    UIBindCtl uiBindCtl;
    UnityEngine.UI.Gradient gradient;

    public Text text { get; set; }

    public TYPE type;
    float alphaTimer;
    Vector3 position;
    Vector2 offset;
    Vector2 force;
    float speed = 25;
    float alpha = 1;
    List<Outline> outlineList = new List<Outline>();

    public override void OnAwake()
    {
        this.uiBindCtl = base.GetComponent<UIBindCtl>();
        this.gradient = base.GetComponent<UnityEngine.UI.Gradient>();
        this.outlineList = new List<Outline>(base.GetComponents<Outline>());
        this.text = base.GetComponent<Text>();
    }

    public void SetAlpha(float alpha)
    {
        Color color;
        foreach (var item in outlineList)
        {
            color = item.effectColor;
            // Outlines keep half the text alpha, so at alpha 1 they sit at 0.5.
            color.a = alpha * 0.5f;
            item.effectColor = color;
        }
        if (gradient != null)
        {
            color = gradient.topColor;
            color.a = alpha;
            gradient.topColor = color;
            color = gradient.bottomColor;
            color.a = alpha;
            gradient.bottomColor = color;
        }
        color = text.color;
        color.a = alpha;
        text.color = color;
        this.alpha = alpha;
    }

    private void Update()
    {
        if (this.uiBindCtl != null)
        {
            // RenewAim resets the projected position before adding offset, so offset is a total
            // displacement, not a per-frame step.
            this.uiBindCtl.RenewAim(this.position, this.offset);
        }
        if (type == TYPE.Fadout)
        {
            offset += Time.deltaTime * force;
            // Force loses 20% of itself per second while speed grows by twice itself per second,
            // so the downward pull soon overtakes the upward push.
            force -= (force * Time.deltaTime * 0.2f);
            // Labels created with force false have zero force and neither drift nor sink; a
            // non-zero force shrinks under this decay but never reaches exactly zero.
            if (force != Vector2.zero)
            {
                offset.y -= Time.deltaTime * speed;
            }
            speed += Time.deltaTime * speed * 2;
            // After 0.35 s alpha drops by 2 per second, so the fade lasts 0.5 s before the object
            // is destroyed.
            if (alphaTimer > 0.35f)
            {
                alpha -= Time.deltaTime * 2;
                SetAlpha(alpha);
                if (alpha <= 0)
                {
                    Destroy(base.gameObject);
                }
            }
            else
            {
                alphaTimer += Time.deltaTime;
            }
        }
        else if (type == TYPE.CustomControl)
        {

        }
    }

    public static NumLabelCtl Create(Vector3 position, string labelName = "")
    {
        NumLabelCtl numLabel = Game.Instantiate<NumLabelCtl>(Game.UIObj("NumLabel/NumLabel" + labelName));
        GameManager.SetUIParent(numLabel.transform, false);
        numLabel.position = position;
        // CustomControl skips Update's motion and fading, so this label stays until the caller
        // moves or destroys it.
        numLabel.type = TYPE.CustomControl;
        numLabel.uiBindCtl.RenewAim(position);
        return numLabel;
    }
    public static NumLabelCtl Create(Vector3 position, float num, float rate = 1, string labelName = "")
    {
        // The number is formatted with no decimal places, e.g. 12.6 shows as 13.
        return Create(position, num.ToString("f0"), rate, labelName, true);
    }
    public static NumLabelCtl Create(Vector3 position, string text, float rate = 1, string labelName = "", bool force = true)
    {
        NumLabelCtl numLabel = Game.Instantiate<NumLabelCtl>(Game.UIObj("NumLabel/NumLabel" + labelName));
        GameManager.SetUIParent(numLabel.transform, false);
        numLabel.position = position;
        numLabel.uiBindCtl.RenewAim(position);
        if (force)
        {
            // A random x in [-1,1] with y 1, normalized and scaled, gives an upward start at up to
            // 45 degrees to either side with magnitude 50; type is left as the prefab holds it.
            numLabel.force = new Vector2(GameHelp.Random(-1f, 1f), 1).normalized * 50;
        }
        else
        {
            numLabel.force = Vector2.zero;
        }
        numLabel.text.text = text;
        return numLabel;
    }
}
