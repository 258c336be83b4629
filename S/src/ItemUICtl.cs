/*
 * Drives one slot icon in one of two layouts. Backpack items are made with a BackpackUICtl and
 * share one list. With zoomState on, an item's index in that list places it on a ring, and every
 * frame it eases toward that point; with zoomState off it eases back to the center. Weapon slots
 * are made with an ItemUIGroup instead: the slot whose index matches the group's index blinks its
 * Light image and grows to 1.2 scale, while the others fade and shrink back. Update calls Renew
 * every frame, and each Create calls Renew(true) once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemUICtl : MonoBehaviour
{
    public enum Type
    {
        Item,
        Wepon
    }

    /// <summary>
    /// Starts as Item, the enum's first member; only the weapon Create sets Wepon.
    /// </summary>
    private Type type;
    private BackpackUICtl backPackCtl;

    private UnityEngine.UI.Text _text;
    private GameObject _numObj;

    private bool lightState = false;

    /// <summary>
    /// Shared with every other backpack slot. Its Count divides the ring, so adding a slot changes
    /// every slot's angle on the next frame.
    /// </summary>
    private List<ItemUICtl> bindList;
    private static float speed = 10f;
    /// <summary>
    /// Sets how often lightState flips in the weapon branch of Renew, which makes the selected slot
    /// blink.
    /// </summary>
    private CDTimer lightTimer = new CDTimer(0.25f);

    public Sprite icon
    {
        get
        {
            return item.sprite;
        }
        // Item and Shadow always take the new sprite; Light is optional (see Awake), so it is
        // written only when present.
        set
        {
            if (light != null)
            {
                light.sprite = value;
            }
            shadow.sprite = item.sprite = value;
        }
    }

    Image image
    {
        get;
        set;
    }

    Image item
    {
        get;
        set;
    }

    Image shadow
    {
        get;
        set;
    }

    Image light
    {
        get;
        set;
    }

    public ItemInfo itemInfo
    {
        get;
        set;
    }

    public RectTransform rectTrs
    {
        get;
        set;
    }

    public int index
    {
        get;
        set;
    }

    public bool zoomState
    {
        get;
        set;
    }

    public UnityEngine.UI.Text text
    {
        get
        {
            if (_text == null)
            {
                // Found on first access and cached, like numObj below.
                _text = transform.Find("Num/Text").GetComponent<UnityEngine.UI.Text>();
            }
            return _text;
        }
    }

    public GameObject numObj
    {
        get
        {
            if (_numObj == null)
            {
                _numObj = transform.Find("Num").gameObject;
            }
            return _numObj;
        }
    }

    void Awake()
    {
        image = GetComponent<Image>();
        // Item and Shadow children are looked up without a check, while Light may be absent and
        // leaves light null.
        item = transform.Find("Item").GetComponent<Image>();
        shadow = transform.Find("Shadow").GetComponent<Image>();
        Transform lightTarget = transform.Find("Light");
        if (lightTarget != null)
        {
            light = lightTarget.GetComponent<Image>();
        }
        rectTrs = GetComponent<RectTransform>();
    }

    /// <summary>
    /// The counter object is shown only for stacks above one: a count of 1 hides it, and a count of
    /// 3 shows "3".
    /// </summary>
    public void RenewNum()
    {
        int num = itemInfo.count;
        numObj.SetActive(num > 1);
        text.text = num + "";
    }

    void Update()
    {
        Renew();
    }

    public void Renew(bool fast = false)
    {

        // Stays at the origin unless zoomState is on, so an unzoomed item drifts back to the
        // center.
        Vector2 targetPos = Vector3.zero;
        if (type == Type.Item)
        {
            if(zoomState)
            {
                // The angle is index / count * 360. With 4 slots, index 1 gives 90 degrees on a
                // circle of radius backPackCtl.distance. The point's x and z become the UI x and
                // y.
                Vector3 pos = GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, (float)index / (float)bindList.Count * 360, backPackCtl.distance, "Y");
                targetPos = new Vector2(pos.x, pos.z);
            }

            if (!fast)
            {
                // Moves a fixed share of the remaining distance each frame, using real (unscaled)
                // time. At 60 fps that is about 10 * 0.016 = 16%.
                rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, targetPos, Game.RealDeltaTime(true) * speed);
            }
            else
            {
                rectTrs.anchoredPosition = targetPos;
            }
        }
        if(type == Type.Wepon)
        {
            // The group's index picks the highlighted weapon slot.
            if(group.index == index)
            {
                lightTimer.Renew();
                // Each time the timer is ready, lightState flips. The light's target alpha is 0
                // while lightState is true and 1 otherwise.
                if(lightTimer.canUse)
                {
                    lightState = !lightState;
                    lightTimer.Use();
                }
                light.color = Color.LerpUnclamped(light.color, light.color.SetAlpha(lightState ? 0 : 1), Game.RealDeltaTime(true) * speed);

                rectTrs.localScale = Vector3.LerpUnclamped(rectTrs.localScale, Vector3.one * 1.2f, Game.RealDeltaTime(true) * speed);
            }
            else
            {

                // Unselected weapon slots fade their light to alpha 0 and return to scale 1.
                light.color = Color.LerpUnclamped(light.color, light.color.SetAlpha(0), Game.RealDeltaTime(true) * speed);
                rectTrs.localScale = Vector3.LerpUnclamped(rectTrs.localScale, Vector3.one, Game.RealDeltaTime(true) * speed);
            }
        }

        // The background tint below runs only while zoomed.
        if(!zoomState)
        {
            return;
        }

        if (backPackCtl != null)
        {
            
            // Slot 0 takes the equip or item color depending on viewEquipState, and the other
            // slots go dark grey. This tint uses Time.deltaTime, so unlike the movement it follows
            // the scaled game time.
            if (index == 0)
            {
                if(backPackCtl.viewEquipState)
                {
                    image.color = Color.LerpUnclamped(image.color, BackpackUICtl.equipColor, Time.deltaTime * 4);
                }
                else
                {
                    image.color = Color.LerpUnclamped(image.color, BackpackUICtl.itemColor, Time.deltaTime * 4);
                }
            }
            else
            {
                image.color = Color.LerpUnclamped(image.color, ColorHelp.RGBA(24, 24, 24, 255), Time.deltaTime * 4);
            }
        }
    }


    /// <summary>
    /// bindList and index are set before the slot is appended, so index equals the slot's position
    /// in itemList.
    /// </summary>
    public static ItemUICtl Create(BackpackUICtl backPackCtl, ItemInfo itemInfo, ref List<ItemUICtl> itemList)
    {
        ItemUICtl icu = Game.Instantiate<ItemUICtl>(Game.UIObj("ItemUI"));
        icu.bindList = itemList;
        icu.index = itemList.Count;
        itemList.Add(icu);
        icu.itemInfo = itemInfo;
        // The sprite is loaded by the path "Icon/Item@" plus the item name.
        icu.icon = Game.Spt("Icon/Item@" + itemInfo.name);
        icu.backPackCtl = backPackCtl;
        GameHelp.SetAbsParent(icu.transform, backPackCtl.transform);

        // zoomState is still false here, so this places the new slot at the center at once.
        icu.Renew(true);

        return icu;
    }

    public ItemUIGroup group
    {
        get;
        set;
    }

    /// <summary>
    /// group.Add assigns group and index, and type is set to Wepon before Renew(true). For weapons,
    /// fast has no effect, so this call performs a single easing step.
    /// </summary>
    public static ItemUICtl Create(Transform parent, CharaCtl.EquipInfo equipInfo, ItemUIGroup group)
    {
        ItemUICtl icu = Game.Instantiate<ItemUICtl>(Game.UIObj("WeponUI"));
        icu.type = Type.Wepon;
        group.Add(icu);
        icu.icon = Game.Spt("Icon/Item@" + equipInfo.equipName);
        GameHelp.SetAbsParent(icu.transform, parent);

        icu.Renew(true);

        return icu;
    }

}
