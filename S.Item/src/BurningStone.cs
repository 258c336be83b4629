/*
 * Manual-use fire item priced at 25 gold. After the throw animation, it launches a slow Fireball
 * from the user's indicator that deals a fixed 5 damage and applies Burning on contact. Three
 * seconds later, a charge effect and sound attach to the fireball. After another 1.2 seconds it
 * detonates, dealing 200 damage in an area and knocking targets up and away. All later steps reach
 * the fireball through event params, and they reach the thrower through the captured charaCtl.
 */
using UnityEngine;

namespace S.Item
{
	public class BurningStone : ManualUse
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 25;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);
			// ThrowAniPlay fires this callback on the animation's "use" event with charaCtl as its
			// parameter. The living check drops the throw if the user died during the animation.
			ThrowAniPlay(charaCtl, new EventInfo(e =>
			{
				var user = e.GetParams<CharaCtl>();
				if (user != null && user.isLiving)
				{
					var dmgStateInfo = new CharaCtl.AtkBoxEventParamsInfo("FireBreak");
					dmgStateInfo.hitAir = false;
					dmgStateInfo.force = new Vector3(0, 0, 0);
					dmgStateInfo.forceFaceByEnemy = false;
					dmgStateInfo.overrideDmgState = true;
					// Direct hits deal a fixed 5 damage with zero force, so the fireball itself
					// does not push anyone.
					dmgStateInfo.overrideDmgValue = 5;
					dmgStateInfo.hitSleepRateSelf = 0;
					dmgStateInfo.sleepTime = 0.1f;
					var arrowCtl = user.AddArrowCtlEvent("Fireball",user.indicatorTrs.position,dmgStateInfo,true);
					// When the arrow ends, invoke param 3 is the enemy, which gets Burning(1, 3).
					// A FireBreak burst also appears at the end position.
					arrowCtl.onEndEvent = new EventInfo(_e =>
					{
						var position = _e.GetInvokeParams<Vector3>();
						var enemy = _e.GetInvokeParams<CharaCtl>(3);
						BuffCtl.Create(enemy, "Burning", 1, 3);
						var effectCtl = EffectCtl.Create(position, "ParSys/FireBreak");
						effectCtl.gameObject.AddComponent<AutoOrder>();
					});
					dmgStateInfo.onAtkEnd = new EventInfo(_e =>
					{
						var position = _e.GetInvokeParams<Vector3>();
						var endCtl = _e.GetInvokeParams<CharaCtl>(1);
						var effectCtl = EffectCtl.Create(position, "ParSys/FireBreak");
						effectCtl.gameObject.AddComponent<AutoOrder>();
						BuffCtl.Create(endCtl, "Burning", 1, 3);
					},"",arrowCtl,user);

					// The velocity is only 1 unit along the facing direction, so the fireball
					// drifts slowly.
					F.CreateF(arrowCtl.transform, user.faceRate * Vector3.right * 1, 1f, false);

					// This task receives the fireball as its param. It plays the charge sound and
					// parents the aggregate effect to the fireball's transform, so the effect
					// follows it.
					GameManager.AddTask(3,new EventInfo(__e =>
					{
						
						var faceArrowCtl = __e.GetParams<ArrowCtl>();
						Game.PlaySound("Aggregate","wav",faceArrowCtl.transform.position,0.5f,1.3f);
						var effectCtl = EffectCtl.Create(faceArrowCtl.transform, Vector3.zero, "ParSys/PowerAggregate");
						effectCtl.gameObject.AddComponent<AutoOrder>();
						GameManager.AddTask(1.2f, new EventInfo(___e =>
						{
							// The bomb's attack box is created through charaCtl, so the whole
							// explosion is skipped once the thrower has been destroyed.
							if (charaCtl == null)
							{
								return;
							}
							var newArrowCtl = ___e.GetParams<ArrowCtl>();

							var explosionEffectCtl =  EffectCtl.Create(effectCtl.transform.position, "ParSys/Bomb");
							
							Object.Destroy(effectCtl.gameObject);
							Object.Destroy(newArrowCtl.gameObject);

							Game.PlaySound("Bomb", "wav", explosionEffectCtl.transform.position);
							var bombStateInfo = new CharaCtl.AtkBoxEventParamsInfo("FireBreak");
							bombStateInfo.hitAir = false;
							bombStateInfo.force = new Vector3(0, 0, 0);
							bombStateInfo.overrideDmgState = true;
							// The explosion deals a fixed 200 damage inside a 1.5 area at the
							// fireball's last position.
							bombStateInfo.overrideDmgValue = 200;
							bombStateInfo.hitSleepRateSelf = 0;
							bombStateInfo.sleepTime = 0.1f;
							bombStateInfo.onAtkEnd = new EventInfo(_e =>
							{
								var endCtl = _e.GetInvokeParams<CharaCtl>(1);
								var position = _e.GetInvokeParams<Vector3>();
								// The push points away from the blast centre and its vertical part
								// is made upward, then the vector is scaled by 15 with y raised to
								// at least 3. For example, (0.6,-0.8,0) becomes (9,12,0), and
								// (1,0,0) becomes (15,0,0) and then (15,3,0).
								var force = (endCtl.transform.position - position).normalized;
								force.y=Mathf.Abs(force.y);
								force *= 15;
								if (force.y < 3)
								{
									force.y = 3;
								}
								endCtl.CreateNewF(force, 0.8f, false, true);
								// The target is put into the hit-air and hit state with its
								// movement stopped. It gets a longer Burning(1, 5) than the direct
								// hit's 3.
								endCtl.PlayHitAir();
								endCtl.aimMove.move = false;
								endCtl.hitState = true;
								BuffCtl.Create(endCtl, "Burning", 1, 5);
							});
							// The returned box is moved again after creation, so it sits exactly
							// where the fireball was.
							charaCtl.AddAtkBoxEvent(newArrowCtl.transform.position,1.5f,bombStateInfo).transform.position = newArrowCtl.transform.position;
						}, "", faceArrowCtl),true);
					},"",arrowCtl),true);
					
				}
			},"",charaCtl));
		}
	}
}
