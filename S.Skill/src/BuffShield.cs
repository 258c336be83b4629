/*
 * Divine shield, a gain buff that blocks whole hits, with one charge per level. Each hit with
 * nonzero damage against a living target zeroes that damage, clears the forces on the character
 * and spends a charge. When the charges reach zero the effect breaks and the buff's lifetime is
 * set to 0. Both particle emission rates always show the remaining charges.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffShield : BuffBase 
	{
        protected override void OnStart()
        {
            buffCtl.gain = true;

            effect = EffectCtl.Create (chara.transform, Vector3.zero, "ParSys/DivineShield");
            effect.transform.position = chara.shapeCollider.bounds.center;
            effect.transform.localScale = Vector3.one * effect.transform.lossyScale.x;
			effect.OrderBind (chara.order);
            par = effect.transform.Find("Par").GetComponent<ParticleSystem>();
            // OnChangeLevel is called here, after par has been found, because it writes both
            // emission rates.
            OnChangeLevel();
        }
        protected override void OnEnd()
        {
            if (effect != null) GameObject.Destroy(effect.gameObject);
        }
        private EffectCtl effect;
        private ParticleSystem par;
        private float changeTime;
        private CDTimer cdTimer = new CDTimer(1);
        private float shield;
        private float maxShield;
        protected override void OnChangeLevel()
        {
            // Any level change refills the shield to match the level. For example, level 3 blocks
            // three hits.
            maxShield = shield = buffCtl.level;
            changeTime = buffCtl.lifeTime;
            par.emissionRate = shield;
            effect.parSys.emissionRate = shield;
        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            Vector3 point = eventInfo.GetParams<Vector3>(0);
            CharaCtl target = eventInfo.GetParams<CharaCtl>(1);
            float value = eventInfo.GetParams<float>(2);
            if (target == null || !target.isLiving || value == 0)
            {
                return;
            }
            EffectCtl ctl = EffectCtl.Create(chara.transform, Vector3.zero, "ParSys/HitShieldEffect");
            ctl.transform.localScale = new Vector3(-chara.faceRate, 1, 1) * chara.shapeCollider.transform.lossyScale.x * 1f;
            ctl.OrderBind(chara.order);
            ctl.BindAniSpeed(chara.aniPlayer, float.MaxValue);

            shield--;
            par.emissionRate = shield;
            effect.parSys.emissionRate = shield;
            if (shield < 0)
            {
                shield = 0;
            }

            F.RemoveAllF (chara.transform);
            // Parameter 2 carries the damage value, so setting it to 0 absorbs the hit.
            eventInfo.SetParams(2, 0f);
            if (shield == 0)
            {
                EffectCtl.Create (effect.transform.position, "ParSys/DivineShieldBreak");
                GameObject.Destroy(effect.gameObject);
                Game.PlaySound("ShieldBreak", "wav", this.chara.transform.position, 0.5f, 1);

                // A lifetime of zero ends the buff. OnEnd destroys the effect only if it still
                // exists, since it may already have been destroyed here.
                buffCtl.lifeTime = 0;
            }
            else
            {
                EffectCtl.Create(point, "ParSys/ShieldHit");
                Game.PlaySound("ShieldHit", "wav", this.chara.transform.position, 0.5f, 0.7f);
            }
            chara.aniPlayer.speed = 1;
        }
	}
}
