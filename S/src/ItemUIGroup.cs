/*
 * Holds weapon slots in the order they were added. Each slot's index is its list position, and the
 * public index field names the slot that ItemUICtl highlights.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemUIGroup
{
    public List<ItemUICtl> itemList = new List<ItemUICtl>();
    public int index;

    public void Add(ItemUICtl itemUI)
    {
        itemUI.group = this;
        itemUI.index = itemList.Count;
        itemList.Add(itemUI);
    }

    public void SwapIcon(int index, Sprite icon)
    {
        itemList[index].icon = icon;
    }
}
