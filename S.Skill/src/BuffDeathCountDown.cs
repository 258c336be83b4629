/*
 * Death countdown. It attaches a particle effect at the character's collider center. Each time its
 * one-second timer allows, it removes a tenth of max hp, so a character at full health reaches
 * zero after ten ticks.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffDeathCountDown : BuffBase 
	{
        private float changeTime;
        private CDTimer cdTimer = new CDTimer(1, null, true);

        protected override void OnStart()
        {
            cdTimer.timer = cdTimer.cdTime;
            changeTime = buffCtl.lifeTime;
            EffectCtl e = EffectCtl.Create(buffCtl.transform, Vector3.zero, "ParSys/DeathCountDownBuffEffect");
            e.transform.localPosition = chara.shapeCollider.center;
            e.OrderBind(chara.order);
        }
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }
        protected override void OnUpdate()
        {
            cdTimer.Renew();
            if (cdTimer.canUse)
            {
                chara.info.hp -= chara.info.maxHp * 0.1f;
                cdTimer.Use();
            }
        }
	}
}
