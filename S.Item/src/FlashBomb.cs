/*
 * Manual item priced at 25 gold. After the use animation, it flashes at the user and opens a
 * 2.5-radius collider that pushes enemies away and shields same-team characters.
 */
using UnityEngine;

namespace S.Item
{
	public class FlashBomb : ManualUse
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
					EffectCtl.Create(user.indicatorTrs.position,"ParSys/FlashBomb").OrderBind(user.order);
					Game.PlaySound("FlashLightBreak","wav",user.indicatorTrs.position,0.25f);
					ColliderCtl.Create(user.indicatorTrs.position,2.5f,new EventInfo(_e =>
					{
						var target = _e.GetInvokeParams<CharaCtl>(3);
						var position = _e.GetInvokeParams<Vector3>();
						// Other-team targets get a push of 12 units away from the thrower and
						// return early, so they never get the Shield. Same-team targets get
						// Shield(3, 10000).
						if (target.info.team != user.info.team)
						{
							target.CreateNewF((target.transform.position - charaCtl.transform.position).normalized * 12f, 0.8f, false, true);
							return;
						}
						BuffCtl.Create(target, "Shield", 3, 10000);
					}, ""), null, 0.1f, null);
				}
			},"",charaCtl));
		}
	}
}
