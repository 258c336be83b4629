/*
 * Defines a one-handed weapon worth 100 gold. Wearing it adds 25 atk and 0.05 critRate and sets
 * base attack speed to 0.85. After each attack there is a 30% chance to apply the Bleedy buff to
 * the target.
 */
namespace S.Item
{
    public class DestroyerAxe : OneHand
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 100;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/wea007";
        }

        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 25);
            AddEquipAttributeInfo("critRate", 0.05f);
            av.info.baseAtkSpeed = 0.85f;
        }

        protected override void Remove()
        {
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            // The target comes from parameter 1 of the attack event.
            CharaCtl enemy = eventInfo.GetParams<CharaCtl>(1);
            if (GameHelp.RanRate(0.3f))
            {
                BuffCtl.Create(enemy, "Bleedy", 1, 3);
            }
        }
    }
}
