/*
 * Defines a food item worth 100 gold whose OnUse heals through Healing with 0.5; its pickup
 * behaviour is inherited from Food.
 */
namespace S.Item
{
    public class HealingPotionMid : Food
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 100;
        }

        protected override void OnUse(EventInfo eventInfo)
        {
            Healing(eventInfo, 0.5f);
        }
    }
}
