/*
 * Strong shield, a gain buff with a 150-point shield pool and a bar that shows on each hit and
 * fades once its two-second timer allows. The damage of each hit is taken from the pool and then
 * zeroed; when the pool empties, the buff's lifetime is set to 0. On end the bar is destroyed and
 * the circling effect is frozen in world space. One second later, every ally on the character's
 * team within a 1.8 radius gains 100 max hp and 100 hp.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffStrongShield : BuffBase 
	{
		private DisassimilationEffectCtl effectCtl;
		protected ValueBarCtl shieldBarCtl;
		private float changeTime;
		private CDTimer cdTimer = new CDTimer(1);
		private CDTimer shieldBarAlphaTimer = new CDTimer(2);
		private float shield;
		private float maxShield;

		protected override void OnStart()
		{
			effectCtl = DisassimilationEffectCtl.Create ("Shield", buffCtl.transform, chara.shapeCollider.transform.lossyScale.x);
			effectCtl.transform.localPosition = new Vector3 (0, chara.shapeCollider.transform.localScale.y * 0.5f, 0);
			effectCtl.transform.localEulerAngles = Vector3.up * (float)GameHelp.Random (0, 360);

            chara.ai.aiLevel++;
			shieldBarCtl = ValueBarCtl.Create ("ShieldBar2");
			shieldBarCtl.bindCtl.bind = chara.shapeCollider;
			shieldBarCtl.alpha = 0;
			shieldBarCtl.Update ();
			buffCtl.gain = true;
			maxShield = shield = 150;
		}
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            Vector3 point = eventInfo.GetParams<Vector3>(0);
            CharaCtl target = eventInfo.GetParams<CharaCtl>(1);
            float value = eventInfo.GetParams<float>(2);
            if (target == null || !target.isLiving)
            {
                return;
            }
            EffectCtl ctl = EffectCtl.Create(point, "ParSys/HitShieldEffect");
            ctl.transform.localScale = new Vector3(-chara.faceRate, 1, 1) * chara.shapeCollider.transform.lossyScale.x * 1.25f;
            ctl.OrderBind(chara.order);
            ctl.BindAniSpeed(chara.aniPlayer, float.MaxValue);

			shieldBarCtl.alpha = 1;
			shieldBarAlphaTimer.Use ();
			// Damage comes out of the pool. For example, a 40-point hit on 150 leaves 110, and a
			// hit larger than the pool clamps it to 0.
			shield -= value;
            if (shield < 0)
            {
                shield = 0;
            }
            F.RemoveAllF(chara.transform);
            // The hit's damage in parameter 2 is zeroed even when it exceeds the remaining shield.
            eventInfo.SetParams(2, 0f);

			if (shield == 0)
			{
				EffectCtl.Create (chara.transform, chara.indicatorTrs.localPosition, "ParSys/ShieldBroken");
				Game.PlaySound("ShieldBreak", "wav", this.chara.transform.position, 0.5f, 1);
				buffCtl.lifeTime = 0;
			}
			else
			{
				EffectCtl.Create (chara.transform, chara.indicatorTrs.localPosition, "ParSys/ShieldHit");
				Game.PlaySound("ShieldHit", "wav", this.chara.transform.position, 0.5f, 0.7f);
			}
            chara.aniPlayer.speed = 1;
        }

		protected override void OnUpdate()
		{
			shieldBarAlphaTimer.Renew ();
			if (shieldBarAlphaTimer.canUse && shieldBarCtl.alpha > 0)
			{
				// Alpha drops by real time, so a fully shown bar disappears in about one second
				// once the timer allows.
				shieldBarCtl.alpha -= Game.RealDeltaTime ();
			}
			// The bar fill is the fraction of the pool left. For example, 75 of 150 gives 0.5.
			shieldBarCtl.rate = shield / maxShield;
		}
			
		protected override void OnEnd()
		{
			GameObject.Destroy (shieldBarCtl.gameObject);

			Vector3 pos = effectCtl.spriteRender.transform.position;
			GameHelp.SetAbsParent (effectCtl.transform, GameManager.objRoot);
			GameObject.Destroy (effectCtl.transform.GetComponent<AnimaRotation> ());
			effectCtl.spriteRender.transform.localPosition = Vector3.zero;
			effectCtl.transform.position = pos;

			// The team is read now into a local that the delayed callback uses after the buff has
			// ended.
			int team = chara.info.team;
			EffectCtl ctl = EffectCtl.Create (effectCtl.spriteRender.transform.position, "ParSys/WindHealingEffect");
			ctl.OrderBind (chara.order);
			GameManager.AddTask (1, new EventInfo (new GeneralEvent (e =>
				{
					Game.PlaySound("RecoveryBreak", "wav", this.effectCtl.transform.position, 0.5f, 1);
					GameObject.Destroy (effectCtl.gameObject);
					ColliderCtl.Create (ctl.transform.position, 1.8f,
						new EventInfo (new GeneralEvent (_e =>
							{
								CharaCtl c = _e.GetInvokeParams<CharaCtl> (3);
								Vector3 position = _e.GetInvokeParams<Vector3> (0);
								if (c.info.team == team)
								{
									float rate = c.info.hpRate;
									float last = c.info.hp;
									c.info.maxHp += 100;
									c.info.hp += 100;
									// Max and current hp both rise by 100. The popup shows the
									// measured change in hp, rounded up.
									float value = Mathf.Ceil (c.info.hp - last);
									SpriteNumCtl.Create (position, "+" + value, "Healing");
									EffectCtl ctll = EffectCtl.Create (position, "ParSys/HealingEffect");
									GameHelp.SetAbsParent (ctll.transform, c.transform);
									ctll.transform.position = c.shapeCollider.bounds.center;
									ctll.OrderBind (c.order);
								}
							})));
				})));
		}
	}
}
