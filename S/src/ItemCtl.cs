/*
 * Runs a dropped item in the world: spawning it, delaying interaction, drawing coins in, showing
 * its description and handing it to a character. Create chooses a prefab and sprite from the
 * item's type, attaches a fresh ItemBase and registers the object in lists. Update keeps the item
 * locked for one second, then pulls coins toward nearby characters of team1 on the last battle
 * panel and picks them up on contact. PickUpByChara asks the ItemBase's pickup hook, and
 * ChosePickUpEnd then gives the item to the character according to its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ItemCtl : NetWorkBehavior
{
    public enum ItemType
    {
        Coin,
        ManualUse,
        Equip,
        TreasureChest,
        Trap,
        Food,
        SellingPlatform,
        Challenge,
        Altar,
        Task,
        Elder
    }

    int count;
    bool autoPickUp;
    static TeamManagerCtl teamCtl;

    /// <summary>
    /// While true, InfoEnable and InfoDisable do nothing; Update's timer clears it only until
    /// onceLock is set, and after that only FastUnLock or outside code clears it.
    /// </summary>
    [NonSerialized]
    public bool lockState= true;

    private float lockTimer;

    /// <summary>
    /// Character a coin is flying toward; Update sets it only while it is null and never replaces
    /// it.
    /// </summary>
    CharaCtl aimBind;

    bool onceLock;
    MsgFrameCtl msgFrameCtl;

    /// <summary>
    /// Holds every non-coin item made by Create; OnDestroy removes each one.
    /// </summary>
    public static List<ItemCtl> itemList = new List<ItemCtl>();
    /// <summary>
    /// Seconds, counted with Game.RealDeltaTime, before a new item unlocks.
    /// </summary>
    static float lockTime = 1;
    public string valueTag
    {
        get;
        set;
    }
    public string itemName
    {
        get;
        set;
    }
    public ItemBase itemBase
    {
        get;
        set;
    }

    /// <summary>
    /// Description source for selling platforms; GetDescription uses it instead of itemBase for
    /// that type.
    /// </summary>
    public ItemBase bindBase
    {
        get;
        set;
    }

    public float pickUpDistance
    {
        get;
        set;
    }

    public SpriteRenderer sprite
    {
        get;
        set;
    }

    public ItemType itemType
    {
        get;
        set;
    }

    public EventInfo treasureChestOpen
    {
        get;
        set;
    }

    public EventInfo pickUpEvent
    {
        get;
        set;
    }

    public AimMove aimMove
    {
        get;
        set;
    }

    public Collider collider { get; set; }

    CharaCtl lastBindChara;

    public SerializeAnimationPlayer aniPlayer { get; set; }

    protected override void Awake()
    {
        base.Awake();
        Transform spriteTransform= transform.Find("Sprite");
        collider = GetComponent<Collider>();
        if (spriteTransform != null)
        {
            sprite = spriteTransform.GetComponent<SpriteRenderer>();
        }
        aniPlayer = GetComponent<SerializeAnimationPlayer>();
    }

    /// <summary>
    /// Uses the type of the passed itemBase, which may differ from this.itemBase. Coin only plays a
    /// sound, and types without a branch here, such as Food or Trap, get no further handling.
    /// </summary>
    public void ChosePickUpEnd(CharaCtl charaCtl,ItemBase itemBase,int index)
    {
        ItemType itemType= ItemCtl.GetItemType(itemBase);
        string itemName=itemBase.name;
        if (itemType == ItemType.ManualUse)
        {
            Game.PlaySound("pickUp", "wav", transform.position, 1, 1);
            charaCtl.AddItem(itemName, count);
            if (pickUpEvent != null)
                pickUpEvent.Invoke(this, itemBase, index);
        }
        else if (itemType == ItemType.Equip)
        {
            Game.PlaySound("pickUp", "wav", transform.position, 1, 1);
            charaCtl.PickUpEquip(this,itemBase,index);
            if (pickUpEvent != null)
                pickUpEvent.Invoke(this,itemBase,index);
        }
        else if (itemType == ItemType.Coin)
        {
            Game.PlaySound("Coin", "wav", transform.position, 1, 1.5f);
        }
        else if (itemType == ItemType.Challenge)//挑战
        {
            Game.PlaySound("pickUp", "wav", transform.position, 1, 1);
            // PickUpByChara has already called this item's own CallPickUp; a sold item has not.
            if (itemBase == this.itemBase || itemBase.CallPickUp(new EventInfo((e) => { }, itemName, charaCtl, count, charaCtl.shapeCollider.bounds.center,this)))
            {
                if (pickUpEvent != null)
                    pickUpEvent.Invoke(this, itemBase, index);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Tests tag substrings in a fixed order and returns the first match, so a tag containing both
    /// Coin and Equip yields Coin; no match gives ManualUse, and Task is never returned.
    /// </summary>
    public static ItemType GetItemType(ItemBase itemBase)
    {
        ItemType itemType = ItemType.ManualUse;
        if (itemBase.tag.Contains("Coin"))
        {
            itemType = ItemType.Coin;
        }
        else if (itemBase.tag.Contains("Food"))
        {
            itemType = ItemType.Food;
        }
        else if (itemBase.tag.Contains("Equip"))
        {
            itemType = ItemType.Equip;
        }
        else if (itemBase.tag.Contains("Trap"))
        {
            itemType = ItemType.Trap;
        }
        else if (itemBase.tag.Contains("TreasureChest"))
        {
            itemType = ItemType.TreasureChest;
        }
        else if (itemBase.tag.Contains("SellingPlatform"))
        {
            itemType = ItemType.SellingPlatform;
        }
        else if (itemBase.tag.Contains("Altar"))
        {
            itemType = ItemType.Altar;
        }
        else if (itemBase.tag.Contains("Challenge"))
        {
            itemType = ItemType.Challenge;
        }
        else if (itemBase.tag.Contains("Elder"))
        {
            itemType = ItemType.Elder;
        }
        return itemType;
    }

    /// <summary>
    /// Sets onceLock as well, so the Update lock timer never runs again.
    /// </summary>
    public void FastUnLock()
    {
        onceLock = true;
        lockState = false;
    }

    /// <summary>
    /// Until unlocked, Update only advances the timer and returns: with lockTime 1 and 0.25 per
    /// frame, the fifth frame unlocks the item and the sixth runs the code below.
    /// </summary>
    void Update()
    {
        if (lockState && !onceLock)
        {
            if (lockTimer >= lockTime)
            {
                onceLock = true;
                lockState = false;
            }
            else
            {
                lockTimer += Game.RealDeltaTime();
            }
            return;
        }

        if (transform.localPosition.y < 0)
        {
            transform.localPosition = GameHelp.SetY(transform.localPosition, 0);
        }
        if (aimBind != null&&aimMove!=null)
        {
            aimMove.Aim(aimBind.transform.position, false, true);
            // Speed grows with distance: 3 units away gives 3*2+4 = 10, so distant coins close in
            // faster.
            aimMove.v = (aimBind.transform.position - transform.position).magnitude * 2 + 4;
        }
        if (aimBind != null)
        {
            if ((aimBind.transform.position - transform.position).magnitude <= 0.5F)
            {
                PickUpByChara(aimBind, -1);
            }
        }
        // The loop does not stop at a match, so among non-summoned characters within 3.5 units the
        // last one in the list wins; the collider then becomes a trigger.
        if (itemType == ItemType.Coin && aimBind == null)
        {
            for (int i = 0; i < BattlePanelCtl.lastBattlePanel.team1.charaList.Count; i++)
            {
                CharaCtl charaCtl = BattlePanelCtl.lastBattlePanel.team1.charaList[i];
                if (charaCtl != null && !charaCtl.isSummonedUnit)
                {
                    if ((charaCtl.transform.position - transform.position).magnitude <= 3.5F)
                    {
                        aimBind = charaCtl;
                        collider.isTrigger = true;
                    }
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        itemList.Remove(this);
    }
    /// <summary>
    /// Only team-1 characters can pick up. A selling platform first compares the character's gold
    /// with its price and, when short, shows a MoneyShortage tip for two seconds instead, replacing
    /// that character's previous tip.
    /// </summary>
    public void PickUpByChara(CharaCtl charaCtl, int index)
    {
        if (charaCtl != null && charaCtl.info.team == 1)
        {
            if (itemType == ItemType.SellingPlatform && charaCtl.info.gold < itemBase.gold)//销售台
            {
                if (charaCtl.lastMsgFrameCtl != null)
                {
                    Destroy(charaCtl.lastMsgFrameCtl.gameObject);
                }
                charaCtl.lastMsgFrameCtl = MsgFrameCtl.Create(charaCtl.shapeCollider, GameManager.GetTips("MoneyShortage"), true);
                charaCtl.lastMsgFrameCtl.GoneByTime(2);
                return;
            }
            else if (itemBase.CallPickUp(new EventInfo((e) => { }, itemName, charaCtl, count, charaCtl.shapeCollider.bounds.center,this)))
            {
                ChosePickUpEnd(charaCtl,itemBase,index);
                Destroy(gameObject);
            }
            else if (itemType != ItemType.Altar) lockState = true;
            // These steps run whatever the pickup result; Unity defers Destroy to the end of the
            // frame, so the object is still usable here. A selling platform loses its sprite and
            // its Light child.
            if (itemType == ItemType.TreasureChest)
            {
                if (treasureChestOpen != null) treasureChestOpen.Invoke();
            }
            else if (itemType == ItemType.SellingPlatform)
            {
                sprite.sprite = null;
                Destroy(transform.Find("Light").gameObject);
            }
            if (msgFrameCtl != null)
            {
                Destroy(msgFrameCtl.gameObject);
            }
        }
    }

    /// <summary>
    /// Builds the description frame on the first call, raised by 120 for selling platforms; later
    /// calls refresh the text only when the frame was hidden, then show it.
    /// </summary>
    public void InfoEnable(CharaCtl charaCtl)
    {
        if (lockState)
        {
            return;
        }

        if (charaCtl != lastBindChara)
        {
            lastBindChara = charaCtl;
        }
        if (msgFrameCtl == null)
        {
            msgFrameCtl = MsgFrameCtl.Create(collider, GetDescription(charaCtl));
            if (itemType== ItemType.SellingPlatform)
            {
                msgFrameCtl.uiBindCtl.offset = new Vector2(0, 120);
            }
            msgFrameCtl.uiBindCtl.Update();
        }
        else
        {
            if (!msgFrameCtl.gameObject.activeSelf)
            {
                msgFrameCtl.text = GetDescription(charaCtl);
                msgFrameCtl.uiBindCtl.Update();
            }
            msgFrameCtl.gameObject.SetActive(true);
        }
    }

    public string GetDescription(CharaCtl charaCtl)
    {
        string desc=string.Empty;
        if (itemType == ItemType.SellingPlatform)
        {
            desc = bindBase.CallDescription(charaCtl);
        }
        else desc = itemBase.CallDescription(charaCtl);
        return desc;
    }

    /// <summary>
    /// Hides the frame only for the character that last enabled it, so another character leaving
    /// does not hide it.
    /// </summary>
    public void InfoDisable(CharaCtl charaCtl)
    {
        if (lockState)
        {
            return;
        }

        if (msgFrameCtl != null&&charaCtl == lastBindChara)
        {
            msgFrameCtl.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each call loads a fresh ItemBase rather than the shared cache, so per-item gold and tags
    /// stay separate. Coins get an AimMove and stay out of itemList; every other type gets a pickup
    /// distance, and chests, traps and plain items also get a sprite.
    /// </summary>
    public static ItemCtl Create(Vector3 postion,string itemName,int count=1,string valueTag="")
    {
        Game.PlaySound("ItemCreate","wav",postion,0.5F,1.5F);
        ItemCtl item=null;
        ItemBase itemBase = ItemBase.GetItemBase(itemName);
        ItemType itemType = ItemCtl.GetItemType(itemBase);
        if (itemType == ItemType.Coin)
        {
            item = Game.Instantiate<ItemCtl>(Game.SObj("Item/" + itemName));
            item.aimMove=item.gameObject.AddComponent<AimMove>();
        }
        else if (itemType == ItemType.SellingPlatform)
        {
            item = Game.Instantiate<ItemCtl>(Game.SObj("Item/SellingPlatform"));
            item.pickUpDistance = 0.6F;
            itemList.Add(item);
        }
        else if (itemType == ItemType.Altar)
        {
            item = Game.Instantiate<ItemCtl>(Game.SObj("Item/Altar"));
            item.pickUpDistance = 1;
            itemList.Add(item);
        }
        else if (itemType == ItemType.Elder)
        {
            item = Game.Instantiate<ItemCtl>(Game.SObj("Item/Elder"));
            item.pickUpDistance = 1;
            itemList.Add(item);
        }else 
        {
            if (itemType == ItemType.TreasureChest || itemType == ItemType.Trap)
            {
                if (itemType == ItemType.TreasureChest)
                {
                    item = Game.Instantiate<ItemCtl>(Game.SObj("Item/TreasureChest"));
                }
                else
                {
                    item = Game.Instantiate<ItemCtl>(Game.SObj("Item/" + itemName));
                }
                item.pickUpDistance = 1;
            }
            else
            {
                item = Game.Instantiate<ItemCtl>(Game.SObj("Item/Item"));
                item.pickUpDistance = 0.5F;
            }
            if (itemType == ItemType.TreasureChest || itemType == ItemType.Trap)
            {
                item.sprite.sprite = ResManager.GetSprite("Item/" + itemName);
            }
            else item.sprite.sprite = ResManager.GetSprite("Icon/Item@" + itemName);
            itemList.Add(item);
        }
        // Type, base and valueTag are set before CallBind so OnBind can read them, while itemName
        // and count are set after it; autoPickUp is copied after it, so any change OnBind makes is
        // kept.
        item.itemType = itemType;
        item.itemBase = itemBase;
        item.valueTag = valueTag;
        item.itemBase.CallBind(item);
        item.autoPickUp = item.itemBase.autoPickUp;
        item.itemName = itemName;
        GameManager.SetObjParent(item,false);
        item.transform.position = postion;
        item.count = count;
        if (teamCtl == null&&BattlePanelCtl.lastBattlePanel!=null)
        {
            teamCtl = BattlePanelCtl.lastBattlePanel.team1;
        }
        // Registers the object with the current map node, or with the public list when there is
        // none.
        if (MapNodeCtl.preMapNode != null)
        {
            MapNodeCtl.preMapNode.allObjList.Add(item.gameObject);
        }
        else
        {
            MapNodeCtl.pubAllObjList.Add(item.gameObject);//防止泄漏
        }

        return item;
    }

}
