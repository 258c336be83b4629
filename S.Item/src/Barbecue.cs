/*
 * Defines a food item worth 30 gold that heals as soon as it is picked up: OnPickUp runs the base
 * pickup, then OnUse, which calls Healing with 0.3, and returns true.
 */
namespace S.Item
{
    public class Barbecue : Food
    {
        protected override void OnStart()
        {
            base.OnStart();
            tag += " Food";
            gold = 30;
        }

        protected override bool OnPickUp(EventInfo eventInfo)
        {
            base.OnPickUp(eventInfo);
            OnUse(eventInfo);
            return true;
        }

        protected override void OnUse(EventInfo eventInfo)
        {
            Healing(eventInfo, 0.3f);
        }
    }
}
