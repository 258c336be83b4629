/*
 * A shield that adds 1 defence and 50 max shield directly to the wearer when worn and subtracts
 * the same amounts when removed, without using the Equip attribute list.
 */
using S.Item;
using UnityEngine;

namespace S.Item
{
    public class WoodShield : Shield
    {
        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@WoodShield";
        }
        protected override void Wear()
        {
            // Wear and Remove must change the same amounts, because nothing else reverts these
            // changes.
            av.info.def += 1;
            av.info.maxShield += 50;
        }
        protected override void Remove()
        {
            av.info.def -= 1;
            av.info.maxShield -= 50;
        }
    }
}
