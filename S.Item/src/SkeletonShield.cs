/*
 * Defines a shield worth 100 gold that adds 10 def and 100 max shield while worn. A hit landed
 * during an animation whose name contains "Shield" on a Skeleton Soldier converts that enemy to
 * the wearer's team as a summoned unit. Only one unit is held at a time. The unit's death event
 * decrements count to free the slot. Removing the shield sets the last converted unit's HP to 0.
 */
using UnityEngine;

namespace S.Item
{
    public class SkeletonShield : Shield
    {
        private CharaCtl lastSummonChara;
        private int count;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 100;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/def017";
        }

        protected override void Wear()
        {
            av.info.def += 10;
            av.info.maxShield += 100;
        }

        protected override void Remove()
        {
            av.info.def -= 10;
            av.info.maxShield -= 100;
            if (lastSummonChara != null)
            {
                lastSummonChara.info.hp = 0;
            }
        }

        protected override void OnHitEnd(EventInfo eventInfo)
        {
            // count moves between 0 and 1: a conversion increments it and the death callback
            // decrements it.
            if (count < 1)
            {
                CharaCtl enemy = eventInfo.GetParams<CharaCtl>(1);
                CharaCtl srcChara = eventInfo.GetParams<CharaCtl>(4);
                if (srcChara.aniPlayer.preAniName.Contains("Shield") && enemy.charaTag.Contains("Skeleton Soldier"))
                {
                    count++;
                    srcChara.teamManagerCtl.charaList.Add(enemy);
                    enemy.info.team = srcChara.info.team;
                    enemy.ai.enemy = null;
                    enemy.isSummonedUnit = true;
                    enemy.teamManagerCtl.Remove(enemy);
                    TeamMarkCtl.Create(enemy);
                    srcChara.summonlist.Add(enemy);
                    lastSummonChara = enemy;
                    enemy.AddDeathEvent(new EventInfo(new GeneralEvent((e) =>
                    {
                        // The shield is passed in as parameter 0 and reached through it.
                        e.GetParams<SkeletonShield>(0).count--;
                    }), "", this));
                    var par = EffectCtl.Create(enemy.transform, Vector3.zero, "ParSys/CharaTeamSwap");
                    GameHelp.SetAbsParent(par.transform, enemy.transform);
                    // The effect is scaled by (1, 2, 1) times the unit's shape x scale; for
                    // example, 1.5 gives (1.5, 3, 1.5).
                    par.transform.localScale = new Vector3(1, 2, 1) * enemy.shapeCollider.transform.localScale.x;
                }
            }
        }
    }
}
