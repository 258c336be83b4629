/*
 * One icon-and-count entry in a horizontal enemy strip. Update eases each entry toward its slot,
 * centring the row on the count in MapPanelCtl.enemyInfoList, and eases the icon colour toward
 * aimColor. ToDestroy sets the target alpha to zero and sends the entry up to y 30. The entry is
 * destroyed once its alpha falls below 0.05.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfoCtl : MonoBehaviour
{
    UnityEngine.UI.Text text;
    static float range = 64;
    int index;
    static float movSpeed = 15.0f;
    static float speed = 20.0f;
    bool toDestroy = false;
    Color aimColor = Color.white;

    public UnityEngine.UI.Image icon
    {
        get;
        set;
    }

    public RectTransform rectTrs
    {
        get;
        set;
    }

    void Awake()
    {
        icon = transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
        rectTrs = GetComponent<RectTransform>();
        text = transform.Find("Count").GetComponent<Text>();
    }

    public void ToDestroy()
    {
        aimColor = GameHelp.SetAlpha(aimColor, 0.0f);
        toDestroy = true;
    }

    void Update()
    {
        if(toDestroy)
        {
            if(icon.color.a < 0.05f)
            {
                Destroy(gameObject);
            }
            else
            {
                rectTrs.anchoredPosition3D = Vector3.LerpUnclamped(rectTrs.anchoredPosition3D, new Vector3(rectTrs.anchoredPosition3D.x, 30, 0), Time.deltaTime * movSpeed);
            }
        }
        else
        {
            // Slots are 64 apart and centred. For example, with 3 entries, indices 0, 1 and 2 go
            // to x -64, 0 and 64.
            rectTrs.anchoredPosition3D = Vector3.LerpUnclamped(rectTrs.anchoredPosition3D, new Vector3(index * range - (MapPanelCtl.enemyInfoList.Count - 1) * range * 0.5f, 0, 0), Time.deltaTime * movSpeed);
        }
        icon.color = Color.LerpUnclamped(icon.color, aimColor, Time.deltaTime * speed);
    }

    public static EnemyInfoCtl Create(int index, MapNodeCtl.EnemyInfo info)
    {
        EnemyInfoCtl _eic = Game.Instantiate<EnemyInfoCtl>(Game.UIObj("EnemyInfo"));
        _eic.icon.sprite = info.sprite;
        _eic.text.text = info.count.ToString();
        _eic.index = index;
        GameHelp.SetAbsParent(_eic.transform, MapPanelCtl.lastMapPanelCtl.enemyInfoRoot);
        // Starts 30 below the row so it rises into place. For example, with 3 entries, index 0
        // starts at x -96.
        _eic.rectTrs.anchoredPosition3D = new Vector3(index * range - MapPanelCtl.enemyInfoList.Count * range * 0.5f, -30, 0);

        return _eic;
    }
}
