/*
 * Burning status effect. Once per second, while at least half a second of life remains, it
 * scatters fire sprites around the character, deals damage based on level and plays a break
 * effect. Sprite size scales with level, character width and how much of the lifetime is left
 * since the last start or level change, which is stored in changeTime. Moving while burning wears
 * the buff down, lowering its level and shortening its life on each tick.
 */
using UnityEngine;
using System.Collections.Generic;

namespace S.Skill
{
	public class BuffBurning : BuffBase 
	{
		private CDTimer cdTimer = new CDTimer(1);

		protected override void OnStart()
		{
            cdTimer.timer = cdTimer.cdTime;

            // changeTime is the reference lifetime. CreateBurnEffect divides the current lifeTime
            // by it, so sprites shrink as the buff runs out.
            changeTime = buffCtl.lifeTime;
		}

		private List<EffectCtl> effectList = new List<EffectCtl>();
        private float changeTime;
        protected override void OnChangeLevel()
        {
            changeTime = buffCtl.lifeTime;
        }

        public void CreateBurnEffect(float sizeRate = 1, bool mid = false, CharaCtl bind = null)
        {
            if (this == null || buffCtl == null)
            {
                return;
            }
            if (bind == null)
            {
                bind = chara;
            }
            // rate falls from 1 toward 0 as the lifetime drains. For example, 1.5 s left of a 3 s
            // reference gives 0.5, which halves the sprite scale.
            float rate = buffCtl.lifeTime / changeTime;
			Vector3 size = bind.shapeCollider.bounds.size * 0.75f;
            if (mid)
            {
                size = Vector3.zero;
            }
            // Each offset stays within half of three quarters of the collider size on its axis,
            // and z reuses the x extent. When mid is set the size is zero, so the sprite sits
            // exactly at the center.
            Vector3 center = bind.shapeCollider.bounds.center + new Vector3(GameHelp.Random(-size.x, size.x), GameHelp.Random(-size.y, size.y), GameHelp.Random(-size.x, size.x)) * 0.5f;
            // A center at or below ground level is lifted back to the height of the collider
            // center.
            if (center.y <= 0)
            {
				center = GameHelp.SetY (center, bind.shapeCollider.bounds.center.y);
            }
			EffectCtl ctl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "BurnEffect");
            ctl.transform.position = center;
			// Example: level 2, collider width 1, sizeRate 1 and rate 1 give 1.0 * 1.0 * 1 * 1,
			// times a random factor from 1 to 1.5.
			ctl.transform.localScale = Vector3.one * (buffCtl.level * 0.25f + 0.5f) * (bind.shapeCollider.bounds.size.x * 0.5f + 0.5f) * sizeRate * rate * GameHelp.Random(1, 1.5f);
			ctl.OrderBind (bind.order);
        }
		protected override void OnUpdate()
		{
			cdTimer.Renew();
			if (cdTimer.canUse && buffCtl.lifeTime >= 0.5f)
			{
				// The loop bound is level*0.5+3. Level 1 gives 3.5 and level 2 gives 4, so both
				// spawn four sprites; level 3 gives 4.5 and spawns five.
				for (int i = 0; i < buffCtl.level * 0.5f + 3; i++)
				{
					CreateBurnEffect ();
				}
				// Damage is 5 per level per tick, tripled for team 2. For example, level 3 on team
				// 2 loses 45 hp.
				float v = buffCtl.level * 5;
                if (chara.info.team == 2)
                {
                    v *= 3;
                }
                chara.info.hp -= v;
                chara.CreateDamageNumCtl(chara.shapeCollider.bounds.center, v, 1, "Burn");

				cdTimer.Use();
                Vector3 pos = chara.shapeCollider.bounds.center;
				EffectCtl ctl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "FireBreak");
				ctl.transform.position = pos;
				ctl.transform.localScale = Vector3.one * (buffCtl.level * 0.25f + 0.5f) * (chara.shapeCollider.bounds.size.x * 0.5f + 0.5f);
				ctl.OrderBind(chara.order);

                // A moving character loses a level each tick (never going below 1) and 20 % of its
                // remaining life.
                if (chara.aimMove.move)
                {
                    if (buffCtl.level > 1)
                    {
                        buffCtl.level--;
                    }
                    buffCtl.lifeTime *= 0.8f;
                }
			}
		}
	}
}
