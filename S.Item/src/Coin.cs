/*
 * An auto-picked coin that, when picked up, adds the event's amount to the picker's gold and shows
 * a gold number at the event's position.
 */
using UnityEngine;

namespace S.Item
{
    public class Coin : ItemBase
    {
        protected override void OnStart()
        {
            autoPickUp = true;
            // The tag is appended with a leading space so the tags already set are kept.
            tag += " Coin";
        }

        protected override bool OnPickUp(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            int value = eventInfo.GetParams<int>(1);
            Vector3 vec = eventInfo.GetParams<Vector3>(2);
            charaCtl.info.gold += value;

            SpriteNumCtl.Create(vec, "+" + value, "Gold");
            return true;
        }

    }
}
