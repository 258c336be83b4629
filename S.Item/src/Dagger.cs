/*
 * Defines a dual-wield weapon worth 40 gold that sets its wear model path and, when worn, adds 15
 * atk and sets base attack speed to 1.
 */
using UnityEngine;

namespace S.Item
{
    public class Dagger : DualWield
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 40;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@Dagger";
        }

        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 15);
            av.info.baseAtkSpeed = 1f;
        }
    }
}
