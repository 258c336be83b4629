/*
 * Bleed status. On start it attaches a bleed particle effect at the character's collider center.
 * Each hit with positive attack schedules a delayed extra hit on the buffed character. While the
 * buff lasts, it periodically emits drops scaled by buff level.
 */
using System;
using UnityEngine;

namespace S.Skill
{
    public class BuffBleedy : BuffBase
    {
        EffectCtl effectCtl = null;
        CDTimer cdTimer = new CDTimer(0.3f, null, true);
        protected override void OnStart()
        {
            effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "BleedyEffect");
            effectCtl.transform.localPosition = chara.shapeCollider.center;
            effectCtl.OrderBind(chara.order);
        }

        protected override void OnEnd()
        {
        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            var Pos = eventInfo.GetParams<Vector3>(0);
            var atk = eventInfo.GetParams<float>(2);
            var effect = eventInfo.GetParams<bool>(3);
            if(atk > 0)
            {
                // Bleed amount grows with level: atk 50 at level 3 gives 50 * 3 * 0.2 = 30, which
                // is subtracted 0.2 s later.
                var atkr = atk * buffCtl.level * 0.2f;
                GameManager.AddTask(0.2f, new EventInfo(delegate (EventInfo e)
                {
                    // Parameters come back in the order passed below: the buffed character, the
                    // bleed amount, the hit position and the effect flag. The effect flag doubles
                    // the damage number's scale.
                    var target = e.GetParams<CharaCtl>(0);
                    var damage = e.GetParams<float>(1);
                    var hitPos = e.GetParams<Vector3>(2);
                    var isEffect = e.GetParams<bool>(3);
                    target.info.hp -= atkr;
      
                    target.CreateDamageNumCtl(hitPos + GameHelp.GetFullAngleNormalizedV3() * 0.1f, damage, isEffect ? 2f : 1f, "Bleedy");
                }, "", chara, atkr, Pos, effect));
            }
        }

        protected override void OnUpdate()
        {
            if (effectCtl != null)
            {
                cdTimer.Renew();
                // Emission stops in the last half second of the buff, so no new drops appear as it
                // expires.
                if (cdTimer.canUse && buffCtl.lifeTime >= 0.5f)
                {
                    var emitParams = new ParticleSystem.EmitParams() ;
                    var zone = chara.shapeCollider.bounds.size;
                    // The float bound rounds the count up: level 1 emits one drop, and levels 3
                    // and 4 each emit two.
                    for (int i = 0; i < buffCtl.level * 0.5f; i++)
                    {
                        // Offsets span half the collider size each way, which keeps drops inside
                        // its bounds; depth reuses the x extent. A point at or below ground is
                        // lifted to the collider's center height.
                        emitParams.position = chara.shapeCollider.bounds.center + new Vector3(GameHelp.Random(-zone.x, zone.x), GameHelp.Random(-zone.y, zone.y), GameHelp.Random(-zone.x, zone.x)) * 0.5f;
                        if (emitParams.position.y <= 0) emitParams.position = GameHelp.SetY(emitParams.position, chara.shapeCollider.bounds.center.y);
                        emitParams.velocity = Vector3.zero;
                        emitParams.startLifetime = GameHelp.Random(1.5f, 2f);
                        emitParams.startSize = GameHelp.Random(0.1f, 0.15f) * (1+buffCtl.level* 0.05f);
                        emitParams.startColor = Color.white;
                        emitParams.rotation = 0;
                        effectCtl.parSys.Emit(emitParams, 1);
                    }
                    cdTimer.Use();
                }
            }
        }
    }
}
