/*
 * Defines a food item worth 10 gold that heals on pickup: the base pickup runs, then OnUse calls
 * Healing with 0.1, and the pickup returns true.
 */
namespace S.Item
{
    public class Fruit : Food
    {
        protected override void OnStart()
        {
            base.OnStart();
            tag += " Food";
            gold = 10;
        }

        protected override bool OnPickUp(EventInfo eventInfo)
        {
            base.OnPickUp(eventInfo);
            OnUse(eventInfo);
            return true;
        }

        protected override void OnUse(EventInfo eventInfo)
        {
            Healing(eventInfo, 0.1f);
        }
    }
}
