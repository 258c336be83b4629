/*
 * Runs a shop stand that sells the item named by the ItemCtl's valueTag. On bind it looks up that
 * item's template, copies the template's price and shows the template's icon and price label. It
 * also stores the template as bindBase. On pickup it removes the price label and hands the
 * template to the character. It applies food effects at once and deducts this stand's gold from
 * the character.
 */
using System;
using UnityEngine;

namespace S.Item
{
    public class SellingPlatform : ItemBase
    {
        private SpriteNumCtl numCtl;

        protected override void OnStart()
        {
            tag += " SellingPlatform";
        }

        protected override void OnBind(ItemCtl itemCtl)
        {
            numCtl = itemCtl.transform.Find("Gold").GetComponent<SpriteNumCtl>();
            numCtl.SetLabelName("Gold", "Default");
            var template = ItemBase.GetItemBase(itemCtl.valueTag);
            // Writes the template's price into the bound itemBase; OnPickUp charges this
            // instance's gold field.
            itemCtl.itemBase.gold = template.gold;
            var sprite = ResManager.GetSprite("Icon/Item@" + itemCtl.valueTag);
            itemCtl.sprite.sprite = sprite;
            itemCtl.bindBase = template;
            numCtl.SetStr(template.gold.ToString());
        }

        protected override bool OnPickUp(EventInfo eventInfo)
        {
            ItemCtl itemCtl = eventInfo.GetParams<ItemCtl>(3);
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            UnityEngine.Object.Destroy(numCtl.gameObject);
            itemCtl.ChosePickUpEnd(charaCtl, itemCtl.bindBase, 3);
            // Food templates are also run through CallPickUp with an empty callback. Their pickup
            // effect, such as healing on pickup, therefore applies immediately.
            if (itemCtl.bindBase.tag.Contains("Food"))
            {
                itemCtl.bindBase.CallPickUp(new EventInfo(new GeneralEvent((e) =>
                {
                }), itemCtl.bindBase.name, charaCtl, 1, charaCtl.shapeCollider.bounds.center, itemCtl));
            }
            charaCtl.info.gold -= gold;
            NumLabelCtl.Create(charaCtl.shapeCollider.bounds.center, "-" + gold, 1, "Gold");
            return false;
        }
    }
}
