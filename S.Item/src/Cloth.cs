/*
 * Base class for wearable equips, which only appends the Cloth tag on start.
 */
using UnityEngine;

namespace S.Item
{
	public class Cloth : Equip
	{
		protected override void OnStart()
		{
			base.OnStart();
			tag += " Cloth";
		}
	}
}
