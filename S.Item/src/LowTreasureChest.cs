/*
 * A low-tier chest that supplies its closed and opening sprites. When opened, it fills the drop
 * list by drawing from one of two item pools up to a weight budget.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    //低级宝箱
    public class LowTreasureChest : TreasureChest
    {

        protected override void SetSpt(ref string spt1, ref string spt2)
        {
            spt1 = "Scene/scene2@scene2_11";
            spt2 = "Scene/scene2@scene2_12";
        }

        protected override void Open(ItemCtl lastItemCtl, ref List<string> itemList)
        {
            List<string> _itemList = new List<string>();
            // The budget defaults to 50 and is replaced by any nonzero Weight value in the item
            // info.
            float value = 50;
            float wigth = info.GetFloat("Weight");
            if (wigth != 0)
                value = wigth;
            float poolid = info.GetFloat("PoolID");
            ObjectPool<string> cPool = null;
            // A PoolID of 0 picks the general items pool; any other value picks the consumables
            // pool.
            if (poolid == 0) cPool = MapPanelCtl.itemsPool;
            else cPool = MapPanelCtl.itemsConsumptionPropsPool;
            cPool.GetRandom(
                value,
                new EventInfo(e =>
                {
                    string path = e.GetInvokeParams<string>(0);
                    _itemList.Add(path);
                })
                );

            // Replaces the caller's list, and TreasureChest then spawns one drop for each path in
            // it.
            itemList = _itemList;
        }

    }
}
