/*
 * Poisoning. It attaches a particle effect sized to the character. Once a second, unless the
 * character is idle or in the hit state, it deals 1 % of max hp per level, rounded up and
 * multiplied by five for team 2. Idling lowers the level instead, never below 1, and particle
 * emission is five per level.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffPoisoning : BuffBase 
	{

        protected override void OnStart()
        {
            effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "BuffPoisoning");
            effectCtl.transform.localPosition = chara.shapeCollider.center;
            effectCtl.parSys.transform.localScale = chara.shapeCollider.transform.localScale;
            effectCtl.OrderBind(chara.order);
        }
        private EffectCtl effectCtl;

        protected override void OnEnd()
        {
        }

        private CDTimer checkTimer = new CDTimer(1);

        protected override void OnUpdate()
        {

            // Nothing runs until OnStart has created the effect.
            if (effectCtl != null)
            {
                checkTimer.Renew();
                if (checkTimer.canUse)
                {
                    if (!chara.CheckAniName("Idle") && !chara.hitState)
                    {
                        // Example: max hp 250 at level 3 gives ceil(7.5) = 8 damage.
                        float value = Mathf.Ceil(chara.info.maxHp * 0.01f * buffCtl.level);
                        if (chara.info.team == 2)
                        {
                            value *= 5;
                        }
                        chara.CreateDamageNumCtl(chara.shapeCollider.bounds.center, value, 1, "Poisoning");
                        chara.info.hp -= value;
                    }

                    if (chara.CheckAniName("Idle"))
                    {
                        if (buffCtl.level > 1)
                        {
                            buffCtl.level--;
                        }
                    }
                    checkTimer.Use();
                }
                effectCtl.parSys.emissionRate = buffCtl.level * 5;
            }
        }
	}
}
