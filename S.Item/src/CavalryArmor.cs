/*
 * Cloth item priced at 150 gold. It sets the cavalry armor wear path, and wearing it adds 150 max
 * HP and 5 defense.
 */
using UnityEngine;

namespace S.Item
{
	public class CavalryArmor : Cloth
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 150;
		}

		protected override void BindChara()
		{
			wearName = "Parts/Chara/NewChara@CavalryArmor";
		}

		protected override void Wear()
		{
			AddEquipAttributeInfo("maxHp", 150);
			AddEquipAttributeInfo("def", 5);
		}
	}
}
