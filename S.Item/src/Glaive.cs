/*
 * A two-hand glaive worth 10 gold that adds 25 attack through the tracked attribute list and sets
 * base attack speed to 1 when worn.
 */
using UnityEngine;

namespace S.Item
{
    public class Glaive : TwoHand
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 10;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@Glaive";
        }
        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 25);
            av.info.baseAtkSpeed = 1;
        }

        /// <summary>
        /// The attack bonus is reverted by Equip after this hook runs; the attack speed is left as
        /// it was set.
        /// </summary>
        protected override void Remove()
        {
        }
    }
}
