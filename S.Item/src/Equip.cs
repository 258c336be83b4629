/*
 * Base for wearable items. Binding to a character records the character and fills the shared
 * equipInfo record with the model prefix, the wear name and the attribute list. Wearing rebuilds
 * that list through the subclass Wear hook and applies each entry. Removing runs the Remove hook
 * and reverts each entry. Binding must come first, because attribute entries are dropped while no
 * character is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    //装备类
    public class Equip : ItemBase
    {
        protected string wearName = "";
        protected string modelPrefix;
        protected List<EquipAttributeInfo> eaiList = new List<EquipAttributeInfo>();
        protected CharaCtl.EquipInfo equipInfo;
        protected CharaCtl av;
        protected EventInfo wearEvent;

        protected void ClearEquipAttributeInfoList()
        {
            eaiList.Clear();
        }
        /// <summary>
        /// 添加所会修改属性
        /// </summary>
        public void AddEquipAttributeInfo(string attribute, float value)
        {
            if (av == null) return;
            EquipAttributeInfo info = new EquipAttributeInfo(av, attribute, value);
            eaiList.Add(info);
        }

        protected override void OnStart()
        {
            tag += " Equip";
        }

        protected override void OnBindChara(CharaCtl charaCtl)
        {
            ClearEquipAttributeInfoList();
            av = charaCtl;
            // Subclasses set modelPrefix in OnStart, as TwoHand does with "G_"; when it is null
            // the character's prefix is left unchanged.
            if (modelPrefix != null)//如果武器有特殊的前缀
            {
                charaCtl.modelPrefix = modelPrefix;
            }
            BindChara();
            equipInfo = info.Get<CharaCtl.EquipInfo>("equipInfo");
            equipInfo.modelPrefix = modelPrefix;
            equipInfo.wearName = wearName;
            // equipInfo holds the same list object, not a copy, so the Clear and Add calls made
            // later in OnWear are visible through it.
            equipInfo.infoList = eaiList;
        }

        protected virtual void BindChara()
        {

        }

        protected override void OnWear(EventInfo wearEvent)
        {
            // The list is cleared before Wear so that wearing again does not apply the same
            // bonuses twice.
            ClearEquipAttributeInfoList();
            Wear();
            foreach (var info in eaiList) info.AddValue();
        }
        protected virtual void Wear()
        {

        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            Remove();
            // Reverts exactly the entries added by the last Wear, so the list must not change
            // between wearing and removing.
            foreach (var info in eaiList) info.RemoveValue();
        }
        protected virtual void Remove()
        {

        }
    }
}
