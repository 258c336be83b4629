/*
 * Implements a networked 2D character: its facing, attack hit boxes tied to animation events,
 * positions relative to other characters, fade-out and fade-in, buffs, backpack items, swappable
 * sprite parts and equipment. Awake must run first, because it caches the animation player,
 * shadow, shape collider and part dictionary that most other methods use, and registers the
 * character in the static transform lookup and the current battle panel. Equipment flows from
 * PickUpEquip, which wraps an ItemBase in an EquipInfo, files it into the slot lists, tells the
 * item to wear itself, and then WearEquipRecall swaps the matching part sprites. Item methods work
 * through backpackCtl and mirror the first backpack entry onto uiBindCtl.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;

/// <summary>
/// 角色控制器
/// </summary>
public partial class CharaCtl : NetWorkBehavior
{
    #region Data

    public string aiStartTag = string.Empty;
    /// <summary>
    /// Awake checks this tag for the substring "Static"; if it is found, staticObj and lockF are
    /// both set.
    /// </summary>
    public string charaTag = string.Empty;
    /// <summary>
    /// Prefix for animation names; when a weapon is equipped, PickUpEquip replaces it with the
    /// weapon's modelPrefix and sets the default animation to the prefix plus "Idle".
    /// </summary>
    public string modelPrefix = string.Empty;
    public string aiName = string.Empty;
    #endregion

    #region ReData
    /// <summary>
    /// 位移值
    /// </summary>
    public Vector3 positionAdd { get; set; }
    /// <summary>
    /// 每次刷新增加的位移量
    /// </summary>
    public Vector3 deltaPosition { get; set; }
    /// <summary>
    /// 上次的GroundHeight
    /// </summary>
    public float lastGroundHeight { get; set; }

    /// <summary>
    /// 是否为AI
    /// </summary>
    public AIBase ai { get; set; }


    /// <summary>
    /// Set to true in Awake.
    /// </summary>
    public bool isLiving { get; set; }

    /// <summary>
    /// 方向
    /// </summary>
    public int faceRate
    {
        get
        {
            // Uses Unity's overloaded equality, which is true once the component has been
            // destroyed; the getter then reports -1 and the setter does nothing.
            if (this == null)
            {
                return -1;
            }
            // Facing comes only from the sign of the local x scale: a positive scale gives 1, and
            // a zero or negative scale gives -1.
            if (transform.localScale.x > 0)
            {
                return 1;
            }
            return -1;
        }
        set
        {
            if (this == null)
            {
                return;
            }
            // The scale is not changed here; the value is passed through Invoke to NetFaceRate, so
            // the change travels through NetWorkBehavior's event mechanism.
            Invoke(new NetMethod(NetFaceRate), value);
        }
    }

    /// <summary>
    /// Reads one int: 1 makes the x scale negative and any other value makes it positive, while
    /// Mathf.Abs keeps its size; for example, x scale 2 with value 1 becomes -2.
    /// </summary>
    [NetEvent]
    void NetFaceRate(ArgsInfo info)
    {
        int value = info.Next<int>();
        if (value == 1)
        {
            GameHelp.SetLocalScaleX(transform, -Mathf.Abs(transform.localScale.x));
        }
        else
        {
            GameHelp.SetLocalScaleX(transform, Mathf.Abs(transform.localScale.x));
        }
    }
    #endregion

    /// <summary>
    /// Queues an animation event tagged "sleep" which, when it fires, pauses the character's
    /// animation player for sleepTime.
    /// </summary>
    public static void SleepEvent(CharaCtl charaCtl, float sleepTime)
    {
        charaCtl.aniPlayer.AddEvent(new EventInfo((objs) =>
        {
            charaCtl.aniPlayer.Sleep(sleepTime);
        }, "sleep"));
    }

    /// <summary>
    /// 盒子攻击
    /// </summary>
    /// <returns></returns>
    public ColliderCtl AddAniCollisionBoxEvent(EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // The box is created at the origin with zero size and is deactivated at once, so it cannot
        // collide until the animation event below places it.
        ColliderCtl colliderCtl = ColliderCtl.Create(Vector3.zero, Vector3.zero, collisionEvent, timeEndEvent, time, bindTrs);
        colliderCtl.gameObject.SetActive(false);
        // Runs when the animation fires collisionEvent.tag; it reads position and size from that
        // firing's invoke parameters, so every firing can place the same box differently.
        aniPlayer.AddEvent(new EventInfo((e) =>
        {
            ColliderCtl boxCtl = e.GetParams<ColliderCtl>(0);
            // The box is carried as event parameter 0; if it is already gone, the firing is
            // ignored.
            if (boxCtl == null)
            {
                return;
            }
            Vector3 position = e.GetInvokeParams<Vector3>(0);
            Vector3 size = e.GetInvokeParams<Vector3>(1);
            // Clearing the invoke parameters after reading them means the next firing must supply
            // its own position and size.
            e.ClearInvokeParams();
            ((BoxCollider)boxCtl.bindCollider).size = size;
            // Mirrors the offset to the side the character faces: an offset of (1,0,0) with
            // faceRate -1 becomes (-1,0,0) before it is converted to a world position.
            position.x = position.x * faceRate;
            position = GameHelp.ForLocalAddPosition(transform, position);
            boxCtl.transform.position = position;
            boxCtl.gameObject.SetActive(true);
        }, collisionEvent.tag, colliderCtl));
        //添加结束回调
        aniPlayer.AddEvent(new EventInfo((e) =>
        {
            ColliderCtl boxCtl = e.GetParams<ColliderCtl>(0);
            if (boxCtl != null)
            {
                Destroy(boxCtl.gameObject);
            }
        }, "end", colliderCtl));
        return colliderCtl;
    }

    /// <summary>
    /// 正常攻击盒子
    /// </summary>
    /// <param name="position"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public ColliderCtl AddCollisionBoxEvent(Vector3 position, Vector3 size, EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // Same facing mirror and local-to-world conversion as the animation-driven box, but the
        // box is created active immediately with the given size.
        position.x = position.x * faceRate;
        position = GameHelp.ForLocalAddPosition(transform, position);
        return ColliderCtl.Create(position, size, collisionEvent, timeEndEvent, time, bindTrs);
    }

    /// <summary>
    /// 正常攻击盒子
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public ColliderCtl AddCollisionBoxEvent(Vector3 position, float range, EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // Same as the size overload, but passes a single range value to ColliderCtl.Create.
        position.x = position.x * faceRate;
        position = GameHelp.ForLocalAddPosition(transform, position);
        return ColliderCtl.Create(position, range, collisionEvent, timeEndEvent, time, bindTrs);
    }

    /// <summary>
    /// Returns the point on the target's side that faces this character, far enough that the two
    /// shape colliders just touch, plus an extra gap of distance.
    /// </summary>
    public Vector3 FrontRelativeLocalPosition(CharaCtl aimCharaCtl, float distance = 0)
    {
        // Gives -1 when this character is left of the target, otherwise 1. Example: with widths 2
        // and 4, distance 1, this at x=0 and target at x=10, deltaDistance is 1+2+1=4 and the
        // result is x=6.
        float fRate = transform.localPosition.x < aimCharaCtl.transform.localPosition.x ? -1 : 1;
        Vector3 position = aimCharaCtl.transform.localPosition;
        // When the two x positions are equal, fRate becomes 0, so the result is exactly the
        // target's position.
        if (transform.localPosition.x == aimCharaCtl.transform.localPosition.x)
        {
            fRate = 0;
        }
        float deltaDistance = this.shapeCollider.size.x * 0.5f + aimCharaCtl.shapeCollider.size.x * 0.5f + distance;
        position.x = position.x + deltaDistance * fRate;
        return position;
    }

    /// <summary>
    /// Mirror of FrontRelativeLocalPosition that places the point on the far side of the target;
    /// with the same numbers (x=0, target x=10) it gives x=14. Equal x positions are not
    /// special-cased here, so fRate stays 1.
    /// </summary>
    public Vector3 BackRelativeLocalPosition(CharaCtl aimCharaCtl, float distance = 0)
    {
        float fRate = transform.localPosition.x < aimCharaCtl.transform.localPosition.x ? -1 : 1;
        Vector3 position = aimCharaCtl.transform.localPosition;
        float deltaDistance = this.shapeCollider.size.x * 0.5f + aimCharaCtl.shapeCollider.size.x * 0.5f + distance;
        position.x = position.x - deltaDistance * fRate;
        return position;
    }

    /// <summary>
    /// Plays "Dash" at speed -2. The return move to orgPostion starts only when the animation fires
    /// "grd", and the battle panel's actLock is released only when that move fires "end", so the
    /// unlock waits for both steps.
    /// </summary>
    public void SkillEnd()
    {
        aniPlayer.speed = -2;
        aniPlayer.Play("Dash");
        aniPlayer.AddEvent(new EventInfo((objs) =>
        {
            aimMove.Aim(orgPostion, true, true);
            aimMove.AddEvent(new EventInfo((_objs) =>
            {
                BattlePanelCtl.lastBattlePanel.actActiveInfo.actLock = false;
            }, "end"));
        }, "grd"));
    }

    /// <summary>
    /// Fetched from the same GameObject in Awake.
    /// </summary>
    public OrderHelp order;

    public Vector3 orgScale { get; private set; }


    /// <summary>
    /// Show clears this flag; Gone does not set it here.
    /// </summary>
    public bool goneState
    { get; set; }

    #region Go/Show
    /// <summary>
    /// Ignored while lastGoneCtl is set, so two fades never overlap. It locks the shadow's alpha
    /// and schedules GoneEvent through CircleEventCtl with a 0.1 interval, passing speed as the
    /// event parameter.
    /// </summary>
    public void Gone(float speed = 1)
    {
        if (lastGoneCtl != null)
        {
            return;
        }
        shadowCtl.alphaLock = true;
        lastGoneCtl = CircleEventCtl.Create(0.1f, new EventInfo(GoneEvent, "", speed));
    }

    /// <summary>
    /// Uses the same lastGoneCtl guard as Gone, clears goneState, and schedules ShowEvent with
    /// speed.
    /// </summary>
    public void Show(float speed = 1)
    {
        if (lastGoneCtl != null)
        {
            return;
        }
        goneState = false;
        lastGoneCtl = CircleEventCtl.Create(0.1f, new EventInfo(ShowEvent, "", speed));
    }
    #endregion


    /// <summary>
    /// Requires child objects named "Shadow" and "BoxShape"; if either is missing, the chained
    /// GetComponent call throws. The lookups for "Indicator" and "partRoot" may return null without
    /// failing here.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        shadowCtl = transform.Find("Shadow").GetComponent<ShadowCtl>();
        if (charaTag.Contains("Static"))
        {
            staticObj = true;
            lockF = true;
        }
        isLiving = true;
        rigidbody = GetComponent<Rigidbody>();
        rigidCollider = GetComponent<Collider>();
        aniPlayer = GetComponent<SerializeAnimationPlayer>();
        indicatorTrs = transform.Find("Indicator");
        // Builds the name lookup used by SetPartsSprite and GetPart; two parts with the same name
        // make Dictionary.Add throw during Awake.
        for (int i = 0; i < partsList.Count; i++)
        {
            var info = partsList[i];
            partsDic.Add(info.name, info);
        }
        order = GetComponent<OrderHelp>();
        shapeCollider = transform.Find("BoxShape").GetComponent<BoxCollider>();
        // Registers this character under its transform in a static lookup; adding the same
        // transform twice throws.
        trsKeyCharaCtlDic.Add(transform, this);

        // Registers by instance ID, but only when a battle panel already exists at the time of
        // Awake.
        if (BattlePanelCtl.lastBattlePanel != null)
            BattlePanelCtl.lastBattlePanel.charaDic.Add(GetInstanceID(), this);
        // Keeps an AimMove that was already assigned, and fetches one from the GameObject only
        // when none was.
        if (aimMove == null)
        {
            aimMove = GetComponent<AimMove>();
        }

        partRoot = transform.Find("partRoot");

        // Snapshot of every SpriteRenderer under the character at Awake time; renderers added
        // later are not in this list.
        rendererList = new List<SpriteRenderer>(transform.GetComponentsInChildren<SpriteRenderer>()); //RemoveDeathVanishTarget
    }


    Transform partRoot;


    #region Buff
    [NonSerialized]
    public List<BuffCtl> buffList = new List<BuffCtl>();
    /// <summary>
    /// Returns the first buff with a matching name, or null when there is none.
    /// </summary>
    public BuffCtl GetBuff(string buffName)
    {
        return buffList.Find((e) =>
        {
            return e.buffName == buffName;
        });
    }

    public bool HasBuff(string buffName)
    {
        return GetBuff(buffName) != null;
    }

    /// <summary>
    /// Removes every buff with that name and also any null entries; i-- re-checks the element that
    /// shifts into the freed slot. Example: [A, null, A, B] with "A" leaves [B].
    /// </summary>
    public void RemoveBuff(string buffName)
    {
        for (int i = 0; i < buffList.Count; i++)
        {
            if (buffList[i] == null || buffList[i].buffName == buffName)
            {
                buffList.RemoveAt(i);
                i--;
            }
        }
    }


    /// <summary>
    /// There is no duplicate check, so one name can appear several times; GetBuff then returns the
    /// earliest of them.
    /// </summary>
    public void AddBuff(BuffCtl buffCtl)
    {
        buffList.Add(buffCtl);
    }
    #endregion
    #region Item


    /// <summary>
    /// Item
    /// </summary>

    public BackpackUICtl backpackCtl { get; set; }


    /// <summary>
    /// 添加物品,给予物品
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="count"></param>
    public void AddItem(string itemName, int count = 1)
    {
        // Switches the backpack to its item list before searching by name. A new name adds an
        // ItemInfo with the given count; an existing name adds count to it and refreshes the
        // number shown.
        backpackCtl.SwapToItemList();
        int findIndex = backpackCtl.itemList.FindIndex((info) =>
        {
            return info.itemInfo.name == itemName;
        });
        if (findIndex == -1)
        {
            ItemInfo itemInfo = new ItemInfo(itemName, count);
            backpackCtl.AddItemInfoCtl(itemInfo);
        }
        else
        {
            //存在
            backpackCtl.itemList[findIndex].itemInfo.count += count;
            backpackCtl.itemList[findIndex].RenewNum();
            // The bound UI always shows the first backpack entry's icon and count, whichever entry
            // was changed.
            uiBindCtl.icon.sprite = backpackCtl.itemList[0].icon;
            uiBindCtl.num.text = backpackCtl.itemList[0].itemInfo.count.ToString();
        }
    }

    /// <summary>
    /// 使用物品
    /// </summary>
    /// <param name="itemName"></param>
    public void UseItem(string itemName, int count = 1)
    {
        // An unknown name gives -1, which the index overload treats as nothing to do.
        int findIndex = backpackCtl.itemList.FindIndex((info) =>
        {
            return info.itemInfo.name == itemName;
        });

        UseItem(findIndex, count);
    }

    /// <summary>
    /// 使用物品
    /// </summary>
    /// <param name="index"></param>
    public void UseItem(int index, int count = 1)
    {
        if (index != -1)
        {
            //列表切换
            backpackCtl.SwapToItemList();

            // The item's Use runs first; only then is the item checked for removal.
            backpackCtl.itemList[index].itemInfo.Use(this, count);

            // Items flagged canDistroy leave the backpack after one use, whatever count remains;
            // other items are updated in place and the bound UI is refreshed from the first entry.
            if (CheckItemDestroy(index))
            {
                backpackCtl.Remove(index);
            }
            else
            {
                //更新
                backpackCtl.UpdateItemInfo(index);
                uiBindCtl.icon.sprite = backpackCtl.itemList[0].icon;
                uiBindCtl.num.text = backpackCtl.itemList[0].itemInfo.count.ToString();
            }
        }
    }


    /// <summary>
    /// Returns the item's canDistroy flag unchanged.
    /// </summary>
    public bool CheckItemDestroy(int index)
    {
        if (backpackCtl.itemList[index].itemInfo.canDistroy)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Parts
    /// <summary>
    /// Inspector-set pair of a part name and its renderer; Awake indexes partsList into partsDic by
    /// name.
    /// </summary>
    [Serializable]
    public class PartsInfo
    {
        public string name;
        public SpriteRenderer render;
    }


    public List<PartsInfo> partsList = new List<PartsInfo>();

    Dictionary<string, PartsInfo> partsDic = new Dictionary<string, PartsInfo>();

    /// <summary>
    /// A missing part or a null renderer is logged with Debug.Log, not thrown, so a wrong part name
    /// fails quietly.
    /// </summary>
    public void SetPartsSprite(string name, Sprite sprite)
    {
        PartsInfo info = null;

        if (this.partsDic.TryGetValue(name, out info))
        {
            if (info.render != null)
            {
                info.render.sprite = sprite;
            }
            else
            {
                Debug.Log("部件:" + name + "渲染器为null!");
            }

        }
        else
        {
            Debug.Log("未找到部件:" + name);
        }
    }

    /// <summary>
    /// Returns null when no part has that name.
    /// </summary>
    public PartsInfo GetPart(string name)
    {
        PartsInfo info = null;

        if (this.partsDic.TryGetValue(name, out info))
        {
        }
        return info;
    }
    #endregion

    #region Equip

    /// <summary>
    /// Non-weapon equipment; weapons live in weponList, and ornaments, shields and cloth are also
    /// listed in ornamentList.
    /// </summary>
    [NonSerialized]
    public List<EquipInfo> equipList = new List<EquipInfo>();
    [NonSerialized]
    public List<EquipInfo> ornamentList = new List<EquipInfo>();
    [NonSerialized]
    public List<EquipInfo> weponList = new List<EquipInfo>();

    /// <summary>
    /// Wraps an ItemBase and classifies it from substrings of the item's tag.
    /// </summary>
    public class EquipInfo
    {
        public ItemBase itemBase;
        public string equipName;
        public List<EquipAttributeInfo> infoList = new List<EquipAttributeInfo>();
        public EquipType type;
        public WeponType wpType;

        public string partName = string.Empty;
        public string wearName = string.Empty;
        public string modelPrefix = string.Empty;


        public EquipInfo(ItemBase itemBase)
        {
            this.itemBase = itemBase;
            equipName = itemBase.name;
            // "Wepon" is checked first, so a tag containing both "Wepon" and "Bow" becomes a Wepon
            // with wpType Bow; EquipType.Bow is used only without "Wepon". A tag matching nothing
            // keeps the enum defaults, Wepon and None.
            if (itemBase.tag.Contains("Wepon"))
            {
                type = EquipType.Wepon;
                if (itemBase.tag.Contains("OneHand"))
                {
                    wpType = WeponType.OneHand;
                }
                else if (itemBase.tag.Contains("TwoHand"))
                {
                    wpType = WeponType.TwoHand;
                }
                else if (itemBase.tag.Contains("DualWield"))
                {
                    wpType = WeponType.DualWield;
                }
                else if (itemBase.tag.Contains("Bow"))
                {
                    wpType = WeponType.Bow;
                }
            }
            else if (itemBase.tag.Contains("Cloth"))
            {
                type = EquipType.Cloth;
            }
            else if (itemBase.tag.Contains("Ornament"))
            {
                type = EquipType.Ornament;
            }
            else if (itemBase.tag.Contains("Shield"))
            {
                type = EquipType.Shield;
            }
            else if (itemBase.tag.Contains("Bow"))
            {
                type = EquipType.Bow;
            }
        }

        /// <summary>
        /// Asks the item to apply itself through CallWear, passing the character as the event
        /// parameter with an empty callback.
        /// </summary>
        public void Wear(CharaCtl charaCtl)
        {
            itemBase.CallWear(new EventInfo((e) =>
            {

            }, "", charaCtl));
        }

        /// <summary>
        /// Counterpart of Wear, passing the character to CallRemove.
        /// </summary>
        public void Remove(CharaCtl charaCtl)
        {
            itemBase.CallRemove(new EventInfo((e) =>
            {

            }, "", charaCtl));
        }
    }

    /// <summary>
    /// Maps equipment to part sprites. Each weapon kind listed here uses "Wepon1", and dual wield
    /// also sets "Wepon2". Cloth loads four sprites by suffix: wearName "Robe" gives Body1 "Robe1"
    /// through Foot2 "Robe4". Ornaments and weapons with wpType Bow change no sprites here.
    /// </summary>
    public void WearEquipRecall(EquipInfo info)
    {
        if (info.type == EquipType.Wepon)
        {
            if (info.wpType == WeponType.DualWield)
            {
                SetPartsSprite("Wepon1", Game.Spt(info.wearName));
                SetPartsSprite("Wepon2", Game.Spt(info.wearName));
            }
            else if (info.wpType == WeponType.OneHand)
            {
                SetPartsSprite("Wepon1", Game.Spt(info.wearName));
            }
            else if (info.wpType == WeponType.TwoHand)
            {
                SetPartsSprite("Wepon1", Game.Spt(info.wearName));
            }
        }
        else if (info.type == EquipType.Bow)
        {
            SetPartsSprite("Bow", Game.Spt(info.wearName));
        }
        else if (info.type == EquipType.Shield)
        {
            SetPartsSprite("Shield", Game.Spt(info.wearName));
        }
        else if (info.type == EquipType.Cloth)
        {
            SetPartsSprite("Body1", Game.Spt(info.wearName + "1"));
            SetPartsSprite("Body2", Game.Spt(info.wearName + "2"));
            SetPartsSprite("Foot1", Game.Spt(info.wearName + "3"));
            SetPartsSprite("Foot2", Game.Spt(info.wearName + "4"));
        }
    }

    /// <summary>
    /// The weapon currently worn; PickUpEquip removes it before wearing the next one.
    /// </summary>
    public EquipInfo lastWepon;


    public enum EquipType
    {
        Wepon,
        Shield,
        Bow,
        Cloth,
        Ornament
    }

    /// <summary>
    /// None is the default when a weapon tag names no known kind.
    /// </summary>
    public enum WeponType
    {
        None,
        OneHand,
        TwoHand,
        DualWield,
        Bow,
    }

    /// <summary>
    /// Currently worn cloth; the shield is tracked the same way. Both are used to decide whether a
    /// new pickup replaces an old one.
    /// </summary>
    [NonSerialized]
    public EquipInfo clothEquip;
    [NonSerialized]
    public EquipInfo shieldEquip;


    /// <summary>
    /// Drops the equipped item back into the world at the center of itemCtl's collider, carrying
    /// the same ItemBase, and removes backpack entries sharing that ItemBase. Remove and the
    /// ornamentList removal read equipList[index], so they must run before RemoveAt.
    /// </summary>
    void RemoveEquipInfo(ItemCtl itemCtl, int index)
    {
        backpackCtl.SwapToEquipList();
        var createCtl = ItemCtl.Create(itemCtl.collider.bounds.center, equipList[index].equipName);
        createCtl.FastUnLock();
        createCtl.itemBase = equipList[index].itemBase;
        for (int i = 0; i < backpackCtl.equipList.Count; i++)
        {
            if (backpackCtl.equipList[i].itemInfo.itemBase == createCtl.itemBase)
            {
                backpackCtl.Remove(i);
            }
        }
        equipList[index].Remove(this);
        ornamentList.Remove(equipList[index]);

        equipList.RemoveAt(index);
    }

    //移除装备
    void RemoveEquipInfoWithType(ItemCtl itemCtl, EquipType equipType)
    {
        // Removes only the first equipped entry of that type.
        for (int i = 0; i < equipList.Count; i++)
        {
            if (equipList[i].type == equipType)
            {
                RemoveEquipInfo(itemCtl, i);
                break;
            }
        }
    }


    /// <summary>
    /// Ticks every non-weapon equipment item and then every weapon in the slots, not only the
    /// weapon currently worn.
    /// </summary>
    public void UpdateEquip()
    {
        for (int i = 0; i < equipList.Count; i++)
        {
            equipList[i].itemBase.CallUpdate();
        }
        for (int i = 0; i < weponList.Count; i++)
        {
            weponList[i].itemBase.CallUpdate();
        }
    }

    /// <summary>
    /// Unequips the item and drops a world pickup for it at the center of itemCtl's collider.
    /// </summary>
    public void CreateLastEquip(ItemCtl itemCtl, EquipInfo equipInfo)
    {
        equipInfo.Remove(this);
        var createCtl = ItemCtl.Create(itemCtl.collider.bounds.center, equipInfo.equipName);
        createCtl.itemBase = equipInfo.itemBase;
    }

    /// <summary>
    /// Looks up the ItemBase by name and equips it without an ItemCtl, so nothing being replaced is
    /// dropped into the world.
    /// </summary>
    public EquipInfo DressUpEquip(string equipName, int index)
    {
        ItemBase itemBase = ItemBase.GetItemBase(equipName);

        return PickUpEquip(null, itemBase, index);
    }

    /// <summary>
    /// Stores the new EquipInfo on the item under "equipInfo" and binds the item to this character
    /// before classification, so later item callbacks can reach both.
    /// </summary>
    public EquipInfo PickUpEquip(ItemCtl itemCtl, ItemBase itemBase, int index)
    {

        EquipInfo equipInfo = new EquipInfo(itemBase);
        itemBase.info.Set("equipInfo", equipInfo);
        equipInfo.itemBase.CallBindChara(this);

        if (equipInfo.type != EquipType.Wepon)
        {
            if (equipInfo.type == EquipType.Ornament)
            {
                equipInfo.Wear(this);
                ornamentList.Add(equipInfo);
            }
            else if (equipInfo.type == EquipType.Shield)
            {
                // An old shield is unequipped and dropped only when itemCtl is given; with a null
                // itemCtl, the old entry stays in the lists while shieldEquip points to the new
                // one.
                if (shieldEquip != null && itemCtl != null)
                {
                    RemoveEquipInfoWithType(itemCtl, EquipType.Shield);
                }
                equipInfo.partName = "Shield";
                ornamentList.Add(equipInfo);
                equipInfo.Wear(this);

                shieldEquip = equipInfo;
            }
            else if (equipInfo.type == EquipType.Cloth)
            {
                if (clothEquip != null && itemCtl != null)
                {
                    RemoveEquipInfoWithType(itemCtl, EquipType.Cloth);
                }
                equipInfo.partName = "Cloth";
                ornamentList.Add(equipInfo);
                equipInfo.Wear(this);
                clothEquip = equipInfo;
            }
            // Every non-weapon type, including EquipType.Bow, goes into equipList; only ornaments,
            // shields and cloth also go into ornamentList.
            equipList.Add(equipInfo);
            WearEquipRecall(equipInfo);


            // backpackCtl may be null, for example on a character without a backpack UI, so both
            // backpack steps are guarded.
            if (backpackCtl != null)
            {
                backpackCtl.SwapToEquipList();
            }

            if (backpackCtl != null)
            {
                backpackCtl.AddEquipCtl(equipInfo);
            }
        }
        else
        {
            // Weapon slots are indexed 0 to 2, and an index of 3 or more falls back to slot 0.
            if (index >= 3)
            {
                index = 0;
            }
            // An index past the end appends instead, so the actual slot can differ from the one
            // asked for: index 2 with an empty list lands in slot 0.
            if (index > weponList.Count - 1)
            {
                uiBindCtl.AddWeponUI(equipInfo);
                weponList.Add(equipInfo);
            }
            else
            {
                // The replaced weapon is dropped as a world pickup only when an ItemCtl is given.
                EquipInfo lastInfo = weponList[index];
                if (itemCtl != null)
                {
                    ItemCtl createCtl = ItemCtl.Create(itemCtl.collider.bounds.center, lastInfo.equipName);
                    createCtl.itemBase = lastInfo.itemBase;
                }

                weponList[index] = equipInfo;
                uiBindCtl.SwapWeponUI(index, equipInfo);
            }

            // The previous weapon's Remove runs before the new weapon's Wear, so only one weapon
            // is worn at a time even with several slots filled.
            if (lastWepon != null)
                //武器替换
                lastWepon.Remove(this);
            lastWepon = equipInfo;
            equipInfo.Wear(this);
            WearEquipRecall(lastWepon);

            // The default animation follows the weapon: a prefix of "Sword" makes "SwordIdle" the
            // default.
            modelPrefix = equipInfo.modelPrefix;
            aniPlayer.SetDefault(modelPrefix + "Idle");
        }
        return equipInfo;
    }
    #endregion

    #region Chara


    public ShadowCtl shadowCtl { get; set; }

    public bool justCanMove { get; set; }




    public bool inControlState { get; set; }


    public bool lockAniPlay { get; set; }
    #endregion


    #region RuntimeParts
    public Transform indicatorTrs
    {
        get;
        private set;
    }

    public SerializeAnimationPlayer aniPlayer { get; set; }

    #endregion

    #region Face


    public bool faceLock;



    #endregion
    #region HitAir
    bool hasHitAirAni;

    bool hasJumpAni;
    #endregion

    #region state


    Vector3 orgPostion;

    #endregion

    public Rigidbody rigidbody;
    /// <summary>
    /// Copies the arguments into an AtkBoxEventParamsInfo, builds the hit event with
    /// GetAtkBoxEventInfo, and creates an ArrowCtl at position with this character as its owner.
    /// The int dmgRate is stored into the float field.
    /// </summary>
    public ArrowCtl AddArrowCtlEvent(string arrowName, Vector3 position, string tag, string effect, int dmgRate, float sleepTime = 0.1f, float boxTime = 0.1f,
     bool hitAir = false, bool overrideDmgState = false, float overrideDmgValue = 0, string pow = "none")
    {

        AtkBoxEventParamsInfo pars = new AtkBoxEventParamsInfo();
        pars.tag = tag;
        pars.effect = effect;
        pars.sleepTime = sleepTime;
        pars.boxTime = boxTime;
        pars.hitAir = hitAir;
        pars.overrideDmgState = overrideDmgState;
        pars.overrideDmgValue = overrideDmgValue;
        pars.dmgRate = dmgRate;

        EventInfo eventInfo = GetAtkBoxEventInfo(pars);

        return ArrowCtl.Create(arrowName, position, eventInfo, this, false);
    }
    #region 脑内思考

    /// <summary>
    /// 攻击时触发的事件参数
    /// </summary>
    public class AtkBoxEventParamsInfo
    {
        /// <summary>
        /// Any field not set here keeps the defaults below: dmgRate 1, tag "atk", sleepTime and
        /// boxTime 0.1, forceRate 0.5.
        /// </summary>
        public AtkBoxEventParamsInfo(string effect)
        {
            this.effect = effect;
        }

        public AtkBoxEventParamsInfo()
        {
        }

        public float dmgRate = 1;
        public float sleepTime = 0.1f;
        public float boxTime = 0.1f;
        public string effect = string.Empty;
        public bool hitAir = false;
        public string tag = "atk";
        public Vector3 force = Vector3.zero;
        public float forceRate = 0.5f;
        public float hitSleepRateSelf = 1;
        public bool forceFaceByEnemy = false;
        public bool canAtkTeammate = false;
        public EventInfo onAtkEnd = null;
        public bool actionControlUnLock = true;

        public bool overrideDmgState = false;
        public float overrideDmgValue = 0;
        public float realDamgeRate = 1;
    }
    #endregion


    public enum GroundState
    {
        Air,
        Idle,
        Conversely
    }

    public bool staticObj;
    #region Lock

    /// <summary>
    /// Awake sets this, together with staticObj, for characters whose tag contains "Static".
    /// </summary>
    public bool lockF;



    #endregion



    public bool dpCtlEnable;

    /// <summary>
    /// //可执行动作之前的状态
    /// </summary>
    public bool actionCancel;

    #region HitAir   

    public enum CharaType
    {
        Chara,
        Monster
    }
    #region 特殊状态

    /// <summary>
    /// The aliases share values: None equals Nomal, and SuperArmor, Root, NonMove and Special all
    /// equal Pa, so a comparison against any of these names matches the same state.
    /// </summary>
    public enum SpecialStatus
    {
        Nomal,//正常
        Pa,//黑铁之心
        Invincible,//无敌状态
        Nothing,//硬直无敌
        None = Nomal,
        SuperArmor = Pa,
        Root = Pa,//使用物品等动作中,受伤但不被打断
        NonMove = Pa,
        Special = Pa,
    }
    #endregion

    /// <summary>
    /// CheckHitState ignores the animator state it is given; only Invincible yields IDLE, and every
    /// other status, including Pa and its aliases and Nothing, yields HIT.
    /// </summary>
    public SpecialStatus specialStatus = SpecialStatus.Nomal;


    /// <summary>
    /// 受击状态方程
    /// </summary>
    /// <param name="stateInfo"></param>
    public STATE CheckHitState(AnimatorStateInfo stateInfo)
    {
        //受击状态下确定受击方向
        return specialStatus == SpecialStatus.Invincible ? STATE.IDLE : STATE.HIT;
    }

    /// <summary>
    /// Result states of CheckHitState, which returns only IDLE or HIT.
    /// </summary>
    public enum STATE
    {
        IDLE, MOVE, ATK, DIE, HIT, HITAIR
    }

    #endregion

    #region Friend
    /// <summary>
    /// Friend关系
    /// </summary>
    public TeamManagerCtl teamManagerCtl;
    #endregion

    #region 更改属性方法
    /// <summary>
    /// Inputtor
    /// </summary>
    public int playerID;

    /// <summary>
    /// 动作播放index
    /// </summary>
    public int actionIndex;


    #endregion

    /// <summary>
    /// Not assigned anywhere in this class.
    /// </summary>
    public PlayerControler controler;

    public AudioSource audioSource;

}
