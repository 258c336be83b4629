/*
 * A one-hand sword worth 80 gold that gives 20 attack and base attack speed 1. After each attack
 * it has a 50% chance to freeze the character that was hit.
 */
using UnityEngine;

namespace S.Item
{
    public class IceSword : OneHand
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 80;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@IceSword";
        }
        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 20);
            av.info.baseAtkSpeed = 1f;
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            if (GameHelp.RanRate(0.5f))
            {
                // Parameter 1 of the attack event is the character that was hit.
                BuffCtl.Create(eventInfo.GetParams<CharaCtl>(1), "Frozen", 1, 5);
            }
        }
    }
}
