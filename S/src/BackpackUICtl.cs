/*
 * Drives a ring-shaped backpack panel for one character, with an item view and an equipment view.
 * Create instantiates it, links it to the character both ways and starts it closed, and the Add
 * methods append entries to itemList or equipList. preUIList points at the list being shown, and
 * SwapLeft, SwapRight and Remove edit it while keeping each entry's index in step with its
 * position. After each change RenewDistance resizes the panel and refreshes the description and
 * the character's shortcut icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackpackUICtl : MonoBehaviour {

    CharaCtl charaCtl;
    MsgFrameCtl msgCtl;
    UIBindCtl uiBindCtl;
    Image backGround;
    Image topBg;
    Text packName;

    [System.NonSerialized]
    public List<ItemUICtl> itemList = new List<ItemUICtl>();
    [System.NonSerialized]
    public List<ItemUICtl> equipList = new List<ItemUICtl>();
    List<ItemUICtl> preUIList;

    public bool openState {
        get {
            return gameObject.activeSelf;
        }
        set {
            // Stops the aim move and clears the controller's key state before toggling; charaCtl
            // must already be set, which Create ensures before its first use.
            charaCtl.aimMove.move = false;
            if(charaCtl.controler != null) {
                charaCtl.controler.ClearKeyState();
            }
            gameObject.SetActive(value);

            // Renew(true) runs while zoomState holds the opposite of the new open state, and the
            // flag is then left equal to value.
            foreach(var ui in preUIList) {
                ui.zoomState = !value;
                ui.Renew(true);
                ui.zoomState = value;
            }

            if (value) {
                uiBindCtl.Update();
            }
            
            backGround.gameObject.SetActive(value);
            msgCtl.gameObject.SetActive(value);
            RenewDistance();
        }
    }
    
    public static Color equipColor = ColorHelp.ARGB(106, 0, 92, 219);
    public static Color itemColor = ColorHelp.ARGB(106, 61, 135, 23);
    public bool viewEquipState { get; private set; }
    void Awake() {
        msgCtl = transform.Find("Info").GetComponent<MsgFrameCtl>();
        uiBindCtl = GetComponent<UIBindCtl>();
        backGround = transform.Find("BackGround").GetComponent<Image>();
        packName = transform.Find("Info/BackGround/Top/Name").GetComponent<Text>();
        topBg = transform.Find("Info/BackGround/Top").GetComponent<Image>();
        preUIList = itemList;
        packName.text = GameManager.languagePack.contentInfoDic["System_UI"].kvInfoDic["ItemsBar"].value;
    }

    
    public void AddItemInfoCtl(ItemInfo itemInfo) {

        // Create receives itemList by ref; while the equipment view is shown the new entry stays
        // hidden, and SwapViewState reveals it on switching back.
        ItemUICtl itemUICtl = ItemUICtl.Create(this, itemInfo, ref itemList);
        itemUICtl.RenewNum();

        RenewDistance();

        if (viewEquipState) {
            itemUICtl.gameObject.SetActive(false);
        }
    }

    public void AddEquipCtl(CharaCtl.EquipInfo equipInfo) {
        ItemInfo tempInfo = new ItemInfo(equipInfo.equipName, 1);
        tempInfo.itemBase = equipInfo.itemBase;
        ItemUICtl itemUICtl = ItemUICtl.Create(this, tempInfo, ref equipList);
        itemUICtl.RenewNum();
        itemUICtl.zoomState = true;
    }

    public void SwapViewState() {
        viewEquipState = !viewEquipState;

        // Only the list becoming visible is renewed, with zoomState flipped around Renew(true) and
        // restored afterwards, as in openState.
        foreach(var temp in itemList) {
            temp.gameObject.SetActive(!viewEquipState);
            if (!viewEquipState) {
                temp.zoomState = !temp.zoomState;
                temp.Renew(true);
                temp.zoomState = !temp.zoomState;
            }
        }
        
        foreach (var temp in equipList) {
            temp.gameObject.SetActive(viewEquipState);
            if (viewEquipState) {
                temp.zoomState = !temp.zoomState;
                temp.Renew(true);
                temp.zoomState = !temp.zoomState;
            }
        }

        if (viewEquipState) {
            preUIList = equipList;
            packName.text = GameManager.languagePack.contentInfoDic["System_UI"].kvInfoDic["EquipmentsBar"].value;
        } else {
            preUIList = itemList;
            packName.text = GameManager.languagePack.contentInfoDic["System_UI"].kvInfoDic["ItemsBar"].value;
        }

        RenewDistance();
    }

    public float distance { get; set; }

    //被动物组实例化
    public static BackpackUICtl Create(CharaCtl charaCtl) {
        // Relies on Awake having filled uiBindCtl and the other child references during
        // Instantiate; charaCtl is assigned before openState = false because that setter reads
        // charaCtl.aimMove.
        BackpackUICtl bpCtl = Game.Instantiate<BackpackUICtl>(Game.UIObj("BackpackUI"));
        bpCtl.uiBindCtl.bind = charaCtl.shapeCollider;
        bpCtl.charaCtl = charaCtl;
        charaCtl.backpackCtl = bpCtl;
        bpCtl.uiBindCtl.Update();

        GameHelp.SetAbsParent(bpCtl.transform, BattlePanelCtl.lastBattlePanel.transform);
        bpCtl.openState = false;

        bpCtl.Update();
        return bpCtl;
	}

    public void SwapLeft() {
        // Rotates one step: every index rises by one, wrapping Count - 1 to 0, and the last entry
        // moves to the front, so [a,b,c] becomes [c,a,b]. An empty list closes the panel instead.
        if (preUIList.Count == 0) {
            openState = false;
            return;
        }
        for (int i = 0; i < preUIList.Count; i++) {
            if (preUIList[i].index == preUIList.Count - 1) {
                preUIList[i].index = 0;
            } else {
                preUIList[i].index += 1;
            }
        }
        int lenLoad = preUIList.Count - 1;
        ItemUICtl load = preUIList[lenLoad];
        preUIList.RemoveAt(lenLoad);
        preUIList.Insert(0, load);
        RenewDistance();
    }
    public void SwapRight() {
        if (preUIList.Count == 0) {
            openState = false;
            return;
        }
        // The reverse step: every index drops by one with 0 wrapping to Count - 1, and the first
        // entry moves to the end, so [a,b,c] becomes [b,c,a].
        for (int i = 0; i < preUIList.Count; i++) {
            if (preUIList[i].index == 0) {
                preUIList[i].index = preUIList.Count - 1;
            } else {
                preUIList[i].index -= 1;
            }
        }
        ItemUICtl load = preUIList[0];
        preUIList.RemoveAt(0);
        preUIList.Add(load);
        RenewDistance();
    }

    public void Remove(int index) {
        Destroy(preUIList[index].gameObject);
        preUIList.RemoveAt(index);

        // Entries after the removed one shift down a slot, so their stored index drops by one to
        // match.
        for (int i = index; i < preUIList.Count; i++) {
            preUIList[i].index -= 1;
        }

        RenewDistance();
    }
    public void SwapToItemList() {
        if (viewEquipState) {
            SwapViewState();
        }
    }
    public void SwapToEquipList() {
        if (!viewEquipState) {
            SwapViewState();
        }
    }

    void RenewDistance() {
        // The radius follows the entry count clamped to 3..10: no items gives 3*10+10 = 40, a
        // 100-unit square and the info frame at y 100; 12 items gives 110 and a 240-unit square.
        distance = Mathf.Clamp(preUIList.Count, 3, 10) * 10f + 10f;
        backGround.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, distance * 2f + 20f);
        backGround.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, distance * 2f + 20f);
        msgCtl.rectTrs.anchoredPosition = new Vector2(0f, distance + 60f);

        //更新UI图标
        if (charaCtl.uiBindCtl != null) { 
            // The first entry is the selected one; both views show its description, but only the
            // item view mirrors its icon and count onto the character's bound UI.
            if(preUIList.Count > 0) {
                msgCtl.text = preUIList[0].itemInfo.itemBase.CallDescription(charaCtl);
                if (preUIList == itemList) {
                    charaCtl.uiBindCtl.icon.sprite = preUIList[0].icon;
                    charaCtl.uiBindCtl.num.text = preUIList[0].itemInfo.count.ToString();
                }
            } else {
                if (preUIList == itemList && charaCtl.uiBindCtl != null) {
                    charaCtl.uiBindCtl.icon.sprite = Game.Spt("Empty");
                    charaCtl.uiBindCtl.num.text = string.Empty;
                }
                // With an empty list the description shows the localized nothing text and, in the
                // item view, the bound icon is cleared.
                msgCtl.text = GameManager.languagePack.uiInfo.kvInfoDic["Nothing"].value;
            }
        }
    }

    public void Update() {
        if (viewEquipState) {
            // Each frame the header tint moves 4 * deltaTime of the remaining way toward the
            // colour of the current view.
            topBg.color = Color.LerpUnclamped(topBg.color, equipColor, Time.deltaTime * 4f);
        } else {
            topBg.color = Color.LerpUnclamped(topBg.color, itemColor, Time.deltaTime * 4f);
        }
    }

    public void UpdateItemInfo(int index) {
        itemList[index].RenewNum();
    }
}
