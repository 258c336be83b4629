/*
 * Binding status. It pins the character by holding fLockState on and aim movement updates off for
 * the buff's whole life, then sets them to false and true at the end. A particle effect sits just
 * above the collider.
 */
using UnityEngine;
using static EffectCtl;
using static CharaCtl;
using static GameHelp;

namespace S.Skill
{
    public class BuffBound : BuffBase
    {
        bool lastFLockState = false;
        bool lastAimMoveUpdate = false;
        EffectCtl effectCtl = null;
        protected override void OnStart()
        {
            effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero,"BoundEffect");
            effectCtl.transform.localPosition = chara.shapeCollider.transform.localPosition + new Vector3(0, 0.1f, 0);
            effectCtl.OrderBind(chara.order);
            lastFLockState = chara.fLockState;
            lastAimMoveUpdate = chara.aimMove.update;
            F.RemoveAllF(chara.transform);
            chara.fLockState = true;
            chara.aimMove.update = false;
        }

        protected override void OnEnd()
        {
            chara.fLockState = false;
            chara.aimMove.update = true;
        }

        protected override void OnUpdate()
        {
            // These are set every frame rather than only at start, so other code that changes them
            // mid-buff is overridden.
            chara.fLockState = true;
            chara.aimMove.update = false;

            if (buffCtl.lifeTime <= 0.2f)
            {
                // Looping stops in the final 0.2 s so the effect's particles can run out before
                // the buff ends.
                effectCtl.parSys.loop = false;
            }
        }
    }
}
