/*
 * A basic one-hand sword worth 10 gold that adds 16 attack when worn and leaves base attack speed
 * unchanged.
 */
using UnityEngine;

namespace S.Item
{
    public class Sword : OneHand
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 10;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@Sword";
        }

        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 16);
        }
    }
}
