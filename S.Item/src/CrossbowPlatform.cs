/*
 * Manual item priced at 25 gold. After the pick-up animation, it spawns a CrossbowPlatform
 * character on the user's team at the user's indicator.
 */
using UnityEngine;

namespace S.Item
{
	public class CrossbowPlatform : ManualUse
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 25;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);
			PickUpAniPlay(charaCtl, new EventInfo(e =>
			{
				var user = e.GetParams<CharaCtl>();
				if (user != null && user.isLiving)
				{
					var newCharaCtl = user.teamManagerCtl.CreateChara(user.indicatorTrs.position,"CrossbowPlatform");
					// faceLock is released so the platform can be turned to face opposite the
					// user, then locked again to keep that facing. The platform is registered in
					// preMapNode's object list.
					newCharaCtl.faceLock = false;
					newCharaCtl.faceRate = -user.faceRate;
					newCharaCtl.faceLock = true;
					MapNodeCtl.preMapNode.allObjList.Add(newCharaCtl.gameObject);
				}
			}, "", charaCtl));
		}
	}
}
