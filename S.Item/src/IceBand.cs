/*
 * Defines an ornament worth 70 gold that adds 150 max HP while worn and keeps the HP ratio when
 * doing so. On an attack against a target whose Frozen buff is at max level, it shatters the ice.
 * The shatter zeroes that buff's lifeTime and deals extra damage of spRate × maxSp, rounded up. It
 * then halves the wearer's SP and throws a random number of ice shards. Each shard carries a small
 * collider that freezes and staggers characters of other teams it touches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    public class IceBand : Ornament
    {
        /// <summary>
        /// Static, so it is shared by every IceBand. It is filled on the first shatter with the six
        /// sprites FrozenBreak1 to FrozenBreak6 and reused afterwards.
        /// </summary>
        private static List<Sprite> forzenList = new List<Sprite>();
        private CharaCtl chara;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 70;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            chara = eventInfo.GetParams<CharaCtl>(0);
            float hpRate = chara.info.hpRate;
            chara.info.maxHp += 150;
            // Keeps the HP ratio: 300/600 = 0.5 becomes 0.5 × 750 = 375.
            chara.info.hp = hpRate * chara.info.maxHp;
        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            // Uses the wearer stored in OnWear and keeps the ratio the same way in reverse.
            float hpRate = chara.info.hpRate;
            chara.info.maxHp -= 150;
            chara.info.hp = hpRate * chara.info.maxHp;
        }

        protected override void OnAtk(EventInfo eventInfo)
        {
            // With SP at exactly zero there is no shatter at all.
            if (chara.info.sp == 0) return;
            var enemy = eventInfo.GetParams<CharaCtl>(1);
            var forzen = enemy.GetBuff("Frozen");
            Vector3 point = eventInfo.GetParams<Vector3>(0);
            if (forzen != null && forzen.isMaxLevel)
            {
                forzen.lifeTime = 0;
                if (forzenList.Count == 0)
                {
                    for (int i = 1; i < 7; i++)
                    {
                        forzenList.Add(Game.Spt("Effect/Frozen@FrozenBreak" + i));
                    }
                }
                // Example: spRate 0.4 and maxSp 150 give ceil(60) = 60 damage before SP is halved.
                int extraDamage = Mathf.CeilToInt(chara.info.spRate * chara.info.maxSp);
                enemy.info.hp -= extraDamage;
                SpriteNumCtl.Create(point, "-" + extraDamage, "Thunder");
                chara.info.sp *= 0.5f;
                // The bound GameHelp.Random(8, 10) is drawn again on each loop check.
                for (int i = 0; i < GameHelp.Random(8, 10); i++)
                {
                    // Picks an index from 0 to Count − 1 among the six cached sprites.
                    var tempSprite = forzenList[GameHelp.Random(0, forzenList.Count - 1)];
                    var breakCtl = PartBreakCtl.Create(enemy.shapeCollider.bounds.center, tempSprite);
                    breakCtl.transform.localScale = Vector3.one * GameHelp.Random(0.2f, 1.2f);
                    Vector3 fVec = GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(1f, 3f);
                    // The y component is scaled by 5 and made non-negative, so shards launch
                    // upward or level, never downward.
                    fVec.y *= 5;
                    fVec.y = Mathf.Abs(fVec.y);
                    F.CreateF(breakCtl.transform, fVec, GameHelp.Random(0.5f, 0.75f));
                    var attackCollider = ColliderCtl.Create(Vector3.zero, 0.25f, new EventInfo(new GeneralEvent((e) =>
                    {
                        e.GetInvokeParams<Vector3>(0);
                        CharaCtl charaCtl = e.GetInvokeParams<CharaCtl>(3);
                        CharaCtl srcCtl = e.GetParams<CharaCtl>(0);
                        // The shattered enemy, passed as parameter 0, is ignored. Only characters
                        // on a different team from the wearer are frozen.
                        if (charaCtl != null && chara != null && srcCtl != charaCtl)
                        {
                            if (charaCtl.info.team != chara.info.team)
                            {
                                ColliderCtl colliderCtl = e.GetInvokeParams<ColliderCtl>(2);
                                charaCtl.ToHitState(0.25f);
                                BuffCtl.Create(charaCtl, "Frozen", 2, 5);
                            }
                        }
                    }), "", enemy), null, 10, breakCtl.transform);
                    attackCollider.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
}
