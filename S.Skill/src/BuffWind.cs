/*
 * Wind buff. On start it multiplies max hp by 1.5 and heals to that value, adds attack speed and
 * 65 % of base move speed, lowers ctlRate by 0.5 and raises the AI level. On death the circling
 * effect is frozen in world space. One second later, a 1.8-radius area heals each ally of the dead
 * character's team by half its current hp and multiplies its max hp by 1.5.
 */
using UnityEngine;

namespace S.Skill
{
	public class BuffWind : BuffBase 
	{
		private DisassimilationEffectCtl effectCtl;
		private float changeTime;

		protected override void OnStart()
		{
			effectCtl = DisassimilationEffectCtl.Create ("Wind", buffCtl.transform, chara.shapeCollider.transform.lossyScale.x);
			effectCtl.transform.localPosition = new Vector3 (0, chara.shapeCollider.transform.localScale.y * 0.5f, 0);
			effectCtl.transform.localEulerAngles = Vector3.up * (float)GameHelp.Random (0, 360);

			// Example: max hp 200 becomes 300, and hp is set to 300.
			chara.info.hp = chara.info.maxHp = chara.info.maxHp * 1.5f;
			chara.info.atkSpeedAdd += 0.25f;
			chara.info.movSpeedAdd += chara.info.baseMovSpeed * 0.65f;
			chara.info.ctlRate -= 0.50f;
            chara.ai.aiLevel++;
			buffCtl.gain = true;
		}
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }

		protected override void OnDeathEvent (EventInfo eventInfo)
		{
			Vector3 pos = effectCtl.spriteRender.transform.position;
			GameHelp.SetAbsParent (effectCtl.transform, GameManager.objRoot);
			GameObject.Destroy (effectCtl.transform.GetComponent<AnimaRotation> ());
			effectCtl.spriteRender.transform.localPosition = Vector3.zero;
			effectCtl.transform.position = pos;

			// The team is captured at death for the delayed area check.
			int team = chara.info.team;
			EffectCtl ctl = EffectCtl.Create (effectCtl.spriteRender.transform.position, "ParSys/WindHealingEffect");
			ctl.OrderBind (chara.order);
			GameManager.AddTask (1, new EventInfo (new GeneralEvent (e =>
				{
					GameObject.Destroy (effectCtl.gameObject);
					ColliderCtl.Create (ctl.transform.position, 1.8f,
						new EventInfo (new GeneralEvent (_e =>
							{
								CharaCtl c = _e.GetInvokeParams<CharaCtl> (3);
								Vector3 position = _e.GetInvokeParams<Vector3> (0);
								if (c.info.team == team)
								{
									// The heal is half of current hp, rounded up; for example, 75
									// hp gives 38. It is computed before max hp grows.
									float value = Mathf.Ceil (c.info.hp * 0.5f);
									SpriteNumCtl.Create (position, "+" + value, "Healing");
									c.info.hp += value;
									c.info.maxHp *= 1.5f;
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
