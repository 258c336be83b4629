/*
 * A dual-wield dagger worth 100 gold that adds 18 attack and a 1.1 base attack speed when worn. On
 * each finished hit it may apply bleeding to the target and heal the wielder.
 */
using UnityEngine;
//弗姆尔血牙
namespace S.Item
{
    public class BloodFangsDagger : DualWield
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 100;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@BleedyDagger";
        }
        protected override void Wear()
        {

            AddEquipAttributeInfo("atk", 18);
            av.info.baseAtkSpeed = 1.1f;
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            // React only when this dagger was the weapon used for the hit, matched against the
            // record filled when the dagger was bound.
            if (av.lastWepon != equipInfo) return;
            CharaCtl atkCharaCtl = eventInfo.GetParams<CharaCtl>(1);
            if (GameHelp.RanRate(0.25f))
            {
                BuffCtl.Create(atkCharaCtl, "Bleedy", 1, 5);
            }
            // This roll is independent of the 25% bleed roll and runs after it, so a bleed applied
            // by this same hit can already be turned into healing.
            if (GameHelp.RanRate(0.5f))
            {
                BuffCtl bleedyBuff = atkCharaCtl.GetBuff("Bleedy");
                if (bleedyBuff != null)
                {
                    CharaCtl caster = eventInfo.GetParams<CharaCtl>(4);
                    // The heal is the target's Bleedy level times the caster's recovery rate,
                    // truncated: level 3 at rate 1.5 gives 4.
                    int value = (int)(bleedyBuff.level * caster.info.recoveryRate);
                    caster.info.hp += value;
                    caster.UpdateUIBindCtl();
                    SpriteNumCtl.Create(caster.shapeCollider.bounds.center, "+" + value, "Healing");
                }
            }
        }
    }
}
