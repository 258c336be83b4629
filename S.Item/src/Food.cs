/*
 * Base for consumables that are used by hand rather than picked up on contact. UseAniPlay plays a
 * drinking animation that roots the character until the animation ends, and queues the item's
 * effect for the animation's "use" point. Healing builds on this to restore a share of max HP.
 */
using UnityEngine;

namespace S.Item
{
    public class Food : ItemBase
    {
        protected override void OnStart()
        {
            autoPickUp = false;
        }

        protected void UseAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
        {
            //喝药动画
            charaCtl.aniPlayer.Play("Drinking", 0);
            // Movement is locked while drinking; the "end" event queued next restores it.
            charaCtl.specialStatus = CharaCtl.SpecialStatus.NonMove;
            charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
            {
                charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
            }, "end"));
            charaCtl.aimMove.move = false;
            charaCtl.aniPlayer.speed = 1;
            //动画效果播放完成后调用效果事件
            eventInfo.tag = "use";
            charaCtl.aniPlayer.AddEvent(eventInfo);
        }

        protected void Healing(EventInfo eventInfo, float rate)
        {
            CharaCtl caster = eventInfo.GetParams<CharaCtl>(0);
            UseAniPlay(caster, new EventInfo(e =>
            {
                CharaCtl _caster = e.GetParams<CharaCtl>(0);
                // Checked when the event fires, because the caster may have died during the
                // animation.
                if (_caster != null && _caster.isLiving)
                {
                    // Rounded up: maxHp 100, rate 0.25 and recoveryRate 1.1 give ceil(27.5) = 28.
                    int cureValue = Mathf.CeilToInt(_caster.info.maxHp * rate * _caster.info.recoveryRate);
                    _caster.info.hp += cureValue;
                    _caster.UpdateUIBindCtl();
                    Game.PlaySound("Drinking", "wav", _caster.transform.position);
                    SpriteNumCtl.Create(_caster.shapeCollider.bounds.center, "+" + cureValue, "Healing");
                }
            }, "", caster));

        }
    }
}
