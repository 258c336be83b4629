/*
 * A higher-tier chest with its own sprites. It draws guaranteed equipment first, then fills the
 * rest of the drops from an item pool using what remains of the weight budget.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    //高级宝箱
    public class SeniorTreasureChest : TreasureChest
    {

        protected override void SetSpt(ref string spt1, ref string spt2)
        {
            spt1 = "Scene/scene2@scene2_34";
            spt2 = "Scene/scene2@scene2_35";
        }

        protected override void Open(ItemCtl lastItemCtl, ref List<string> itemList)
        {
            List<string> _itemList = new List<string>();
            // The budget defaults to 80 and is replaced by any nonzero Weight; an EquipCount of
            // zero or less becomes a single draw.
            float value = 80;
            float wigth = info.GetFloat("Weight");
            float count = info.GetFloat("EquipCount");
            float poolid = info.GetFloat("PoolID");
            if (wigth != 0)
                value = wigth;
            if (count <= 0)
                count = 1;
            // The count is a float, so a value of 2.5 gives three draws (i = 0, 1, 2).
            for (int i = 0; i < count; i++)
            {
                ObjectPool<string>.ObjectInfo info = MapPanelCtl.equipPool.GetRandom(true, true);
                if (info != null)
                {
                    // Each piece of equipment spends its weight from the budget: a budget of 80
                    // and a piece weighing 30 leave 50 for the item pool. A null draw costs
                    // nothing.
                    value -= info.weight;
                    _itemList.Add(info.obj);
                }
            }
            ObjectPool<string> cPool = null;
            // PoolID 0 picks the general items pool; any other value picks the consumables pool.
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

            itemList = _itemList;
        }
    }
}
