/*
 * Base for challenge items: it appends the Challenge tag. On pickup it runs OnUse at once,
 * destroys the last summon circle if one exists, and returns true.
 */
using UnityEngine;

namespace S.Item
{
	public class ChallengeCertificate : ItemBase
	{
		protected override void OnStart()
		{
			base.OnStart();
			tag += " Challenge";
		}

		protected override bool OnPickUp(EventInfo eventInfo)
		{
			base.OnPickUp(eventInfo);
			OnUse(eventInfo);
			if (MapNodeCtl.lastSummonCircle != null)
			{
				Object.Destroy(MapNodeCtl.lastSummonCircle.gameObject);
			}
			return true;
		}
	}
}
