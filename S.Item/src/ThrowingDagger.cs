/*
 * Manual item priced at 20 gold. After the throw animation, it sends a dagger forward at speed 10
 * with a 2-second lifetime. A hit deals 2.5 times damage, pushes the enemy 13 units along the
 * thrower's facing and applies Bleedy(5, 10).
 */
using UnityEngine;

namespace S.Item
{
	public class ThrowingDagger : ManualUse
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 20;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);
			ThrowAniPlay(charaCtl, new EventInfo(e =>
			{
				var user = e.GetParams<CharaCtl>();
				if (user != null && user.isLiving)
				{
					var dmgStateInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
					dmgStateInfo.hitAir = false;
					dmgStateInfo.hitSleepRateSelf = 0;
					dmgStateInfo.forceFaceByEnemy = false;
					dmgStateInfo.sleepTime = 0.5f;
					var arrowCtl = user.AddArrowCtlEvent("Dagger",user.indicatorTrs.position,dmgStateInfo,false);
					arrowCtl.SetLifeTime(2);
					// dmgRate and onAtkEnd are set after AddArrowCtlEvent, on the same params
					// object the dagger received.
					dmgStateInfo.dmgRate = 2.5f;
					dmgStateInfo.onAtkEnd = new EventInfo(_e =>
					{
						var hitArrowCtl = _e.GetParams<ArrowCtl>();
						var position = _e.GetInvokeParams<Vector3>();
						var enemy = _e.GetInvokeParams<CharaCtl>(1);
						if (user != null)
						{
							// The push direction follows the thrower's facing, not the hit
							// position, so the enemy always flies the way the dagger was thrown.
							enemy.CreateNewF(new Vector3(13 * user.faceRate, 0, 0), 0.8f, false, true);
						}
						BuffCtl.Create(enemy, "Bleedy", 5, 10);
					},"",arrowCtl);

					F.CreateF(arrowCtl.transform, user.faceRate * Vector3.right * 10, 1f, false);
				}
			},"",charaCtl));
		}
	}
}
