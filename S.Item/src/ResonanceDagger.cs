/*
 * Defines a dual-wield weapon worth 150 gold. When worn it adds half the summed atk entries of all
 * equipped weapons, truncated, and sets base attack speed to 1.2. Its update and attack hooks
 * forward each call to every other weapon in av.weponList, so those weapons' hooks also run
 * through this dagger. Des refreshes the @atk description tag from lastAtk, the bonus applied by
 * the last Wear.
 */
using UnityEngine;

namespace S.Item
{
    public class ResonanceDagger : DualWield
    {
        private float lastAtk;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 150;
            Des();
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@ResonanceDagger";
        }

        protected override void Wear()
        {
            float atk = 0;
            // Sums every "atk" entry of every listed weapon. Example: entries 15 and 25 give 40 ×
            // 0.5 = 20.
            foreach (var item in av.weponList)
            {
                for (int i = 0; i < item.infoList.Count; i++)
                {
                    var info = item.infoList[i];
                    if (info.attribute == "atk")
                    {
                        atk += info.value;
                    }
                }
            }
            atk *= 0.5f;
            // The cast truncates toward zero: 12.5 becomes 12.
            atk = (int)atk;
            lastAtk = atk;
            AddEquipAttributeInfo("atk", atk);
            av.info.baseAtkSpeed = 1.2f;
            Des();
        }

        protected override void OnUpdate()
        {
            foreach (var item in av.weponList)
            {
                // Skips its own entry, which would otherwise forward the call back to itself.
                if (equipInfo != item)
                {
                    item.itemBase.CallUpdate();
                }
            }
        }

        protected override void BeforeAtk(EventInfo eventInfo)
        {
            foreach (var item in av.weponList)
            {
                if (equipInfo != item)
                {
                    item.itemBase.CallBeforeAtk(eventInfo);
                }
            }
        }

        protected override void OnAtk(EventInfo eventInfo)
        {
            foreach (var item in av.weponList)
            {
                if (equipInfo != item)
                {
                    item.itemBase.CallOnAtk(eventInfo);
                }
            }
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            foreach (var item in av.weponList)
            {
                if (equipInfo != item)
                {
                    item.itemBase.CallAtkEnd(eventInfo);
                }
            }
        }

        private void Des()
        {
            // Cleared first so repeated calls replace the tag instead of stacking duplicates.
            defsList.Clear();
            defsList.Add(new DescriptionTagInfo(@"@atk", lastAtk.ToString()));
        }
    }
}
