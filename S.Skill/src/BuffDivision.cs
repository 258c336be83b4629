/*
 * Division buff. On start it adds 150 to max hp, heals to that value and raises the AI level. For
 * the first half of a 15-second timer it grows a rotating effect; after that it moves the effect's
 * draw order onto the character, and past 80 % it adds a second effect. When the timer completes,
 * the buff removes itself and spawns two summoned copies of the character at half its max hp. Each
 * copy receives the gain buffs from the character's buff list.
 */
using System;
using UnityEngine;

namespace S.Skill
{
    public class BuffDivision : BuffBase 
	{
		private DisassimilationEffectCtl effectCtl;
		private float changeTime;
		private CDTimer cdTimer = new CDTimer(15);

		protected override void OnStart()
		{
			effectCtl = DisassimilationEffectCtl.Create ("Division", buffCtl.transform, chara.shapeCollider.transform.lossyScale.x);
			effectCtl.transform.localPosition = new Vector3 (0, chara.shapeCollider.transform.localScale.y * 0.5f, 0);
			effectCtl.transform.localEulerAngles = Vector3.up * (float)GameHelp.Random (0, 360);

			buffCtl.gain = true;
            chara.ai.aiLevel++;
            // This is a chained assignment: maxHp is raised by 150 first, then hp is set to the
            // new maximum.
            chara.info.hp = chara.info.maxHp += 150;
		}
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }
		private EffectCtl _ctl;
		private bool destroyAutoOrder;
		protected override void OnUpdate()
		{
			if (cdTimer.rate > 0.5f)
			{
				if (cdTimer.rate > 0.8f)
				{
					if (_ctl == null)
					{
						_ctl = EffectCtl.Create(effectCtl.transform, Vector3.zero, "DivisionEffect");
						_ctl.OrderBind(effectCtl.orderHelp);
						_ctl.transform.localScale *= chara.rigidCollider.bounds.size.x * 4f;
					}
				}
				// destroyAutoOrder makes this switch run once. It flattens the sprite's z, removes
				// the auto-ordering component and parents the order helper under the character,
				// 100 below it.
				if (destroyAutoOrder == false)
				{
					GameHelp.SetLocalPositionZ (effectCtl.spriteRender.transform, 0);
					GameObject.Destroy (effectCtl.autoOrder);
					effectCtl.orderHelp.parent = chara.order;
					effectCtl.orderHelp.order -= 100;
					destroyAutoOrder = true;
				}
			}
			else
			{
				// Before the halfway point the effect grows by a quarter unit per real second, and
				// the sprite's local z shrinks by 30 % of itself per second.
				effectCtl.transform.localScale += Game.RealDeltaTime () * Vector3.one / 4f;
				GameHelp.SetLocalPositionZ (effectCtl.spriteRender.transform, effectCtl.spriteRender.transform.localPosition.z - Game.RealDeltaTime () * 0.3f * effectCtl.spriteRender.transform.localPosition.z);
			}

			cdTimer.Renew ();
			if (cdTimer.canUse)
			{
				GameObject.Destroy (effectCtl.autoOrder);
				GameObject.Destroy (_ctl.gameObject);

				chara.RemoveBuff (buffCtl.buffName);
				GameObject.Destroy (buffCtl.gameObject);

				for (int i = 0; i < 2; i++)
				{
					CharaCtl ctl = chara.teamManagerCtl.CreateChara (chara.transform.position, chara.info.name, true, "");
                    ctl.isSummonedUnit = true;

					// Each copy's hp and max hp are half of the original's max hp, which already
					// includes the 150 bonus.
					ctl.info.hp = ctl.info.maxHp = chara.info.maxHp * 0.5f;
					ctl.transform.localScale *= 0.8f;

					// The original character takes the copy's team value on each iteration.
					chara.info.team = ctl.info.team;

					for (int j = 0; j < chara.buffList.Count; j++)
					{
						BuffCtl b = chara.buffList[j];
						if (b.gain)
						{
							BuffCtl.Create (ctl, b.buffName, b.level, b.lifeTime);
						}
					}
				}
				cdTimer.Use ();
			}
		}
	}
}
