/*
 * Defines an ornament worth 100 gold that grows with kills. Every 10th kill counted in OnAtkEnd
 * adds 25 max HP and 1 atk to the attacker, and adds the same to the running bonus sums. The sums
 * are added on wear and taken off on removal, so the growth moves with the ring. Des rebuilds the
 * description tags from the current values.
 */
using UnityEngine;

namespace S.Item
{
    public class SoulEaterRing : Ornament
    {
        private int maxKillCount = 100;
        private float maxHpBounsSum = 0;
        private float atkBounsSum = 0;
        private int killCount = 0;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 100;
            Des();
        }

        private void Des()
        {
            defsList.Clear();
            defsList.Add(new DescriptionTagInfo(@"@maxHpBounsSum", maxHpBounsSum.ToString()));
            defsList.Add(new DescriptionTagInfo(@"@atkBounsSum", atkBounsSum.ToString()));
            defsList.Add(new DescriptionTagInfo(@"@killCount", killCount.ToString()));
            defsList.Add(new DescriptionTagInfo(@"@maxKillCount", maxKillCount.ToString()));
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            // Adds the full accumulated sums; a fresh ring adds 0.
            charaCtl.info.maxHp += maxHpBounsSum;
            charaCtl.info.atk += atkBounsSum;
            Des();
        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            charaCtl.info.maxHp -= maxHpBounsSum;
            charaCtl.info.atk -= atkBounsSum;
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            CharaCtl enemy = eventInfo.GetParams<CharaCtl>(1);
            CharaCtl srcChara = eventInfo.GetParams<CharaCtl>(4);
            if (enemy.info.hp <= 0 || !enemy.isLiving)
            {
                killCount++;
                // Example: kills 10, 20 and 30 each grant a step, so after 30 kills the sums are
                // 75 max HP and 3 atk.
                if (killCount % 10 == 0)
                {
                    // The bonus goes straight onto the attacker now, while the sums record it so
                    // OnRemove can take it back.
                    srcChara.info.maxHp += 25;
                    srcChara.info.atk += 1;
                    atkBounsSum += 1;
                    maxHpBounsSum += 25;
                }
            }
        }
    }
}
