/*
 * A 40-gold potion that plays the drinking animation when used, then heals a quarter of max HP
 * scaled by the user's recovery rate.
 */
using UnityEngine;

namespace S.Item
{
    public class HealingPotion : Food
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 40;
        }

        protected override void OnUse(EventInfo eventInfo)
        {
            Healing(eventInfo, 0.25f);
        }
    }
}
