/*
 * Cloth item priced at 10 gold. It sets the soldier armor wear path and adds 50 max HP on wear.
 */
using UnityEngine;

namespace S.Item
{
	public class SoldierArmor : Cloth
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 10;
		}

		protected override void BindChara()
		{
			wearName = "Parts/Chara/NewChara@SoldierArmor";
		}

		protected override void Wear()
		{
			AddEquipAttributeInfo("maxHp", 50);
		}
	}
}
