/*
 * Manual item priced at 35 gold. After the use animation, it shows a cold light above the user for
 * 4 seconds and fires 20 ice shards at 0.2-second intervals. Each shard aims at a nearby enemy or
 * a random point, has random size and damage, and freezes and vanishes on hitting another team.
 * Each shard's params and spawn position travel through its task's event params.
 */
using UnityEngine;

namespace S.Item
{
	public class IceStone : ManualUse
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 35;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);

			UseAniPlay(charaCtl, new EventInfo(e =>
			{
				var user = e.GetParams<CharaCtl>();
				if (user != null && user.isLiving)
				{
					// The light spawns above the head: the indicator position raised by the
					// collider's height.
					var position = user.indicatorTrs.position + user.shapeCollider.bounds.size.y * Vector3.up;
					var effectCtl = EffectCtl.Create(position,"ParSys/ConeOfColdLight");
					GameManager.AddTask(4,new EventInfo(_e=>
					{
						Object.Destroy(_e.GetParams<EffectCtl>(0).gameObject);
					},"",effectCtl),true);


					// The enemy team is looked up once at use time, and all 20 delayed shots reuse
					// it.
					var enemyTeam = BattlePanelCtl.lastBattlePanel.GetEnemyTeam(charaCtl.teamManagerCtl);
					// Delays run from 0 to 3.8 seconds, so every shot fires while the 4-second
					// light still exists.
					for (int i = 0; i < 20; i++)
					{
						// Each shot gets its own params object, so changing damage in one shot
						// does not affect the others.
						var dmgStateInfo = new CharaCtl.AtkBoxEventParamsInfo("IceBreak");
						dmgStateInfo.hitAir = false;
						dmgStateInfo.forceFaceByEnemy = false;
						dmgStateInfo.sleepTime = 0;
						dmgStateInfo.hitSleepRateSelf = 0;
						dmgStateInfo.force = Vector3.zero;
						dmgStateInfo.overrideDmgState = true;
						dmgStateInfo.overrideDmgValue = 10;
						GameManager.AddTask(i * 0.2f, new EventInfo(taskEvent =>
						{
							var arrowStateInfo = taskEvent.GetParams<CharaCtl.AtkBoxEventParamsInfo>();
							var startPosition = taskEvent.GetParams<Vector3>(1);
							var count = taskEvent.GetParams<int>(2);
							var aimPoint = startPosition;
							// The default target is a random point 2 units from the start at a
							// random angle, flattened to y = 0.
							aimPoint = GameHelp.CenteringOnPositionRayToPoint(startPosition, GameHelp.Random(0,360), 2);
							aimPoint.y = 0;
							var aimed = false;
							// The AI's current enemy is preferred if it is within 5 units of the
							// user. Otherwise the first enemy within 5 units of the spawn point is
							// used; otherwise the random point stands.
							if (charaCtl != null && charaCtl.ai.enemy!=null)
							{
								var distance = charaCtl.ai.enemy.transform.position - charaCtl.transform.position;
								if (distance.magnitude < 5)
								{
									aimPoint = charaCtl.ai.enemy.shapeCollider.bounds.center;
									aimed = true;
								}
							}
							if (!aimed)
							{
								foreach (var enemy in enemyTeam.charaList)
								{
									if ((enemy.transform.position - startPosition).magnitude <= 5)
									{
										aimPoint = enemy.shapeCollider.bounds.center;
										break;
									}
								}
							}
							var arrowCtl = user.AddArrowCtlEvent("ConeOfCold",startPosition,arrowStateInfo,false);

							// One random factor from 0.5 to 1.5 sets both size and damage. For
							// example, 1.37 gives scale 1.37 and damage (int)13.7 = 13, on the
							// params object the arrow received.
							var distanceRate = GameHelp.Random(0.5f,1.5f);

							arrowStateInfo.overrideDmgValue = (int) (distanceRate * 10);

							arrowCtl.transform.localScale = Vector3.one * distanceRate;

							arrowCtl.SetLifeTime(10);
							arrowCtl.onEndEvent = new EventInfo(endEvent =>
							{
								EffectCtl.Create(endEvent.GetInvokeParams<Vector3>(),"ParSys/IceBreak");
							}, "", arrowCtl);
							// A missing hit character or a destroyed user ends the handler. Only
							// other-team hits apply Frozen(2, 5), show a half-size break effect
							// and destroy the shard, so same-team hits pass through.
							arrowCtl.onCollisionEvent = new EventInfo(collisionEvent =>
							{
								var hitPosition = collisionEvent.GetInvokeParams<Vector3>();
								var hitChara = collisionEvent.GetInvokeParams<CharaCtl>(3);
								if (hitChara == null || charaCtl == null)
									return;
								if (hitChara.info.team != charaCtl.info.team)
								{
									BuffCtl.Create(hitChara, "Frozen", 2, 5);
									var breakEffectCtl = EffectCtl.Create(hitPosition, "ParSys/IceBreak");
									breakEffectCtl.transform.localScale *= 0.5f;
									breakEffectCtl.gameObject.AddComponent<AutoOrder>();
									Object.Destroy(collisionEvent.GetParams<ArrowCtl>().gameObject);
								}
							}, "", arrowCtl);
							// The speed is 10 times a random 1 to 1.5, so 10 to 15 units toward
							// the aim point.
							F.CreateF(arrowCtl.transform, (aimPoint - startPosition).normalized * 10 * GameHelp.Random(1f, 1.5f), 1f, false);
						},"",dmgStateInfo,position,charaCtl.faceRate),true);
					}

				}
			},"",charaCtl));
		}

	}
}
