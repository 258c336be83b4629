/*
 * Ornament priced at 70 gold. It stores the wearer on wear, re-applies Frozen to attacked enemies
 * that already have it, and heals the wearer 5 HP when a max-level Frozen enemy ends at 0 HP or
 * less.
 */
using UnityEngine;

namespace S.Item
{
	public class IcePendant : Ornament
	{
		CharaCtl chara;

		protected override void OnStart()
		{
			base.OnStart();
			gold = 70;
		}

		protected override void OnWear(EventInfo eventInfo)
		{
			chara = eventInfo.GetParams<CharaCtl>(0);
		}

		protected override void OnAtk(EventInfo eventInfo)
		{
			var enemy = eventInfo.GetParams<CharaCtl>(1);
			if (enemy != null)
			{
				// Only enemies that are already Frozen get another Frozen(5, 10), so the pendant
				// never applies the first one.
				if (enemy.HasBuff("Frozen"))
				{
					BuffCtl.Create(enemy, "Frozen", 5, 10);
				}
			}
		}

		protected override void OnAtkEnd(EventInfo eventInfo)
		{
			var enemy = eventInfo.GetParams<CharaCtl>(1);
			var buffCtl = enemy.GetBuff("Frozen");
			if (buffCtl !=null && buffCtl.isMaxLevel && enemy.info.hp <= 0)
			{
				var num = 5f;
				// This relies on OnWear having stored the wearer in chara. The heal is shown as
				// floating "+5" text.
				chara.info.hp += num;
				SpriteNumCtl.Create(chara.shapeCollider.bounds.center, "+" + num, "Healing");
			}
		}
	}
}
