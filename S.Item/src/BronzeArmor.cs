/*
 * Cloth item priced at 100 gold. It sets wearName to the bronze armor part path, and wearing it
 * adds 100 max HP and 3 defense.
 */
using UnityEngine;

namespace S.Item
{
	public class BronzeArmor : Cloth
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 100;
		}

		protected override void BindChara()
		{
			wearName = "Parts/Chara/NewChara@BronzeArmor";
		}

		protected override void Wear()
		{
			AddEquipAttributeInfo("maxHp", 100);
			AddEquipAttributeInfo("def", 3);
		}
	}
}
