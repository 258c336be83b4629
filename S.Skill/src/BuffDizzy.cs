/*
 * Stun status. On start it takes control away, clears any special status such as super armor, and
 * plays a ground or air hit animation. On end it releases control and resets animation speed to 1.
 */
using UnityEngine;
using static EffectCtl;

namespace S.Skill
{
    public class BuffDizzy : BuffBase
    {
        protected override void OnStart()
        {
            var effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "DizzyEffect");
            chara.inControlState = true;
            chara.specialStatus = CharaCtl.SpecialStatus.None;
            chara.hitState = true;
            if (chara.ground)
            {
                chara.PlayHit(true);
            }
            else
            {
                chara.PlayHitAir();
            }
            // Places the effect above the collider, offset by its vertical scale.
            effectCtl.transform.localPosition = chara.shapeCollider.transform.localPosition + chara.shapeCollider.transform.localScale.y * Vector3.up;
            effectCtl.OrderBind(chara.order);
        }

        protected override void OnEnd()
        {
            chara.inControlState = false;
            chara.aniPlayer.speed = 1f;
        }
    }
}
