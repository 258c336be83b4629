/*
 * Manual item priced at 25 gold. After the use animation, it shows an 8x warning circle at the
 * user. A quarter second later, it strikes every enemy within 4 units with a tall lightning attack
 * box. Hits launch the target upward and give other-team targets the Thunder buff.
 */
using UnityEngine;

namespace S.Item
{
	public class ThunderBomb : ManualUse
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 25;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);
			
			UseAniPlay(charaCtl, new EventInfo(e =>
			{
				var user = e.GetParams<CharaCtl>();
				if (user != null && user.isLiving)
				{
					// The warning is placed at the user's position when the use event fires and
					// scaled 8 times.
					var earlyWarningCtl = EffectCtl.Create(charaCtl.transform.position,"EarlyWarning2");
					earlyWarningCtl.transform.localScale *= 8;
					earlyWarningCtl.aniPlayer.startEndEvent = new EventInfo(_e =>
					{
						// Dividing by 0.25 multiplies the warning animation's speed by 4, so 1
						// becomes 4.
						earlyWarningCtl.aniPlayer.speed /= 0.25f;
					});
					GameManager.AddTask(0.25f,new EventInfo(__e=>
					{
						// The enemy list is fetched when the task runs, 0.25 seconds after use,
						// not at use time.
						GameHelp.For(BattlePanelCtl.lastBattlePanel.GetEnemyTeam(charaCtl.teamManagerCtl).GetAllCharas(), (enemy, i) =>
						{
							if (enemy != null)
							{
								var position = enemy.transform.position;
								// The range is measured from the thrower's position at strike
								// time. For example, an enemy 3.5 units away is hit and one 4.2
								// units away is not.
								if ((position - charaCtl.transform.position).magnitude <= 4)
								{
									if (charaCtl == null)
										return;
									var overDownPos = position;
									EffectCtl.Create(overDownPos, "ParSys/ThunderBreak");
									var dmgStateInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
									dmgStateInfo.sleepTime = 0.35f;
									dmgStateInfo.boxTime = 0.2f;
									dmgStateInfo.hitAir = true; 
									dmgStateInfo.force = new Vector3(0, 8, 0);
									dmgStateInfo.forceRate = 0.8f;
									dmgStateInfo.hitSleepRateSelf = 0;
									dmgStateInfo.onAtkEnd = new EventInfo(_e =>
									{
										var target = _e.GetInvokeParams<CharaCtl>(1);
										_e.GetInvokeParams<Vector3>();
										// Team membership is checked again at hit time, so only
										// other-team targets get Thunder(3, 10).
										if (target.info.team != user.info.team)
										{
											BuffCtl.Create(target, "Thunder", 3, 10);
										}
									});
									// The box is 0.5 wide and 100 tall, centred on the enemy, so
									// it reaches targets at nearly any height. dmgRate 1.5 is set
									// on its params afterwards.
									var	atkBoxCtl = charaCtl.AddAtkBoxEvent(overDownPos, new Vector3(0.5f, 100, 0.5f),dmgStateInfo);
									dmgStateInfo.dmgRate = 1.5f;
									atkBoxCtl.transform.position = overDownPos;
								}
							}
						});
					}),true);
				}
			},"",charaCtl));
		}
	}
}
