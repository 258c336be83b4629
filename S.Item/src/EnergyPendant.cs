/*
 * Defines an ornament worth 65 gold. While worn it raises SP regen by 2, max SP by 50 and max
 * shield by 15. It refills the wearer's SP whenever an attack ends with the target dead.
 */
using UnityEngine;

namespace S.Item
{
    public class EnergyPendant : Ornament
    {
        private CharaCtl charaCtl;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 65;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            // The wearer is stored here because OnAtkEnd refills this character's SP. OnWear must
            // therefore run before any OnAtkEnd.
            charaCtl = eventInfo.GetParams<CharaCtl>(0);
            charaCtl.info.spRevSpeed += 2;
            charaCtl.info.maxSp += 50;
            charaCtl.info.maxShield += 15;
        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            charaCtl.info.spRevSpeed -= 2;
            charaCtl.info.maxShield -= 15;
            charaCtl.info.maxSp -= 50;
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            CharaCtl enemy = eventInfo.GetParams<CharaCtl>(1);
            // A kill counts when HP is at or below 0, or when the target is no longer living.
            if (enemy.info.hp <= 0 || !enemy.isLiving)
            {
                charaCtl.info.sp = charaCtl.info.maxSp;
            }
        }
    }
}
