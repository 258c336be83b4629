/*
 * A 50-gold weapon that works outside the Equip attribute list. Wearing it hands the mace model
 * path back through the wear event and sets the wearer's base attack speed to 1.65. Each finished
 * attack rolls to apply Dizzy with arguments 1 and 1.
 */
using UnityEngine;

namespace S.Item
{
    public class TestMace : Wepon
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 50;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            // The model path goes to the event's callback rather than being set through wearName.
            eventInfo.Invoke("Parts/Chara/NewChara@Mace");
            charaCtl.info.baseAtkSpeed = 1.65f;

        }
        protected override void OnRemove(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            if (GameHelp.RanRate(1))
            {
                BuffCtl.Create(eventInfo.GetParams<CharaCtl>(1), "Dizzy", 1, 1);
            }
        }
    }
}
