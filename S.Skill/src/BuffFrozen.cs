/*
 * Cold and freeze status. Each level below max slows movement and attack speed and sprays cold
 * particles. Reaching max level swaps in a freeze effect, fixes the duration, locks the level and
 * halts control and animation. Speed penalties are applied as deltas against the last applied
 * level, so OnChangeLevel can run repeatedly and OnEnd can undo the total by dropping the level to
 * zero. OnStart runs the level handler once to apply the initial level.
 */
using System;
using UnityEngine;
using static EffectCtl;
using static GameHelp;
using static CharaCtl;
using static F;

namespace S.Skill
{
    public class BuffFrozen : BuffBase
    {
        EffectCtl effectCtl = null;
        CDTimer cdTimer = new CDTimer(0.1f, null, true);
        SpriteRenderer srB = null;
        SpriteRenderer srF = null;
        bool lastInControlState = false;
        bool lastLockAniPlay = false;
        float lastAniPlayerSpeed = 0f;
        /// <summary>
        /// Level whose speed penalty is currently applied; ChangeValue updates it.
        /// </summary>
        int lastLevel = 0;
        protected override void OnStart()
        {
            OnChangeLevel();
            F.RemoveAllF(chara.transform);
   
        }
        void ChangeValue()
        {
     
                // Only the change since the last call is applied. Going from level 0 to 2
                // subtracts 0.4 of base move speed and 0.1 of base attack speed; dropping from 2
                // to 0 adds the same amounts back.
                var cl = buffCtl.level - lastLevel;
                chara.info.movSpeedAdd -= chara.info.baseMovSpeed * (cl * 0.2f);
                chara.info.atkSpeedAdd -= chara.info.baseAtkSpeed * (cl * 0.05f);
                lastLevel = buffCtl.level;
            
        }
        protected override void OnChangeLevel()
        {
            if (buffCtl.isMaxLevel)
            {
                // Freeze length scales with the character's ctlRate: a rate of 0.5 gives 1.5 s.
                buffCtl.lifeTime = 3f * chara.info.ctlRate;
                if (effectCtl != null)
                {
                    effectCtl.lifeTime = buffCtl.lifeTime;
                }
                buffCtl.lockLevel = true;
                Game.PlaySound("Ice","wav", chara.transform.position, 1f, 1f);
                // lastLevel still holds the previous level here because ChangeValue runs after
                // this block. So the cold effect is replaced and the pre-freeze states are saved
                // only when max level is newly reached.
                if (lastLevel != buffCtl.level)
                {
                    if (effectCtl != null) GameObject.Destroy(effectCtl.gameObject);
                    effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "FrozenEffect");
                    effectCtl.transform.localScale = chara.shapeCollider.transform.localScale * 2f;
                    effectCtl.transform.position = chara.shapeCollider.bounds.center;
                    effectCtl.OrderBind(chara.order);
                    srB = effectCtl.transform.Find("B").GetComponent<SpriteRenderer>();
                    srF = effectCtl.transform.Find("F").GetComponent<SpriteRenderer>();
                    lastInControlState = chara.inControlState;
                    lastLockAniPlay = chara.lockAniPlay;
                    if (lastAniPlayerSpeed == 0)
                    {
                        lastAniPlayerSpeed = 1;
                    }
                }
                // These run on every call at max level, re-applying the freeze even when the level
                // did not change.
                chara.inControlState = true;
                chara.aimMove.move = false;
                chara.aniPlayer.speed = 0f;
                chara.lockAniPlay = true;
            }
            else
            {
                if (effectCtl == null)
                {
                    effectCtl = EffectCtl.Create(buffCtl.transform, Vector3.zero, "ColdEffect");
                    effectCtl.transform.localPosition = chara.shapeCollider.center;
                    effectCtl.OrderBind(chara.order);
                }
            }
            ChangeValue();
        }

        protected override void OnEnd()
        {
            if (buffCtl.isMaxLevel)
            {
                // Freeze-specific states are restored only if the buff ended frozen, since only
                // then were they saved.
                chara.inControlState = lastInControlState;
                chara.lockAniPlay = lastLockAniPlay;
                chara.aniPlayer.Play(chara.ModAniName("Idle"), 0f);
                chara.aniPlayer.speed = 1f;
            
            }
            // Dropping to level 0 makes ChangeValue give back the whole penalty applied so far.
            buffCtl.level = 0;
            ChangeValue();
        }

        protected override void OnUpdate()
        {
            
            if (effectCtl != null)
            {
                if (buffCtl.isMaxLevel)
                {
                    // Fixed alpha holds until the last half second, after which alpha follows
                    // remaining lifetime: at 0.25 s, back is 0.25 and front is 0.2.
                    if(buffCtl.lifeTime > 0.5f)
                    {
                        if (srB != null)
                        {
                            srB.color = SetAlpha(srB.color, 0.5f);
                        }
                        if (srF != null)
                        {
                            srF.color = SetAlpha(srF.color, 0.4f);
                        }
                    }
                    else
                    {
                        if (srB != null)
                        {
                            srB.color = SetAlpha(srB.color, buffCtl.lifeTime);
                        }
                        if (srF != null)
                        {
                            srF.color = SetAlpha(srF.color, buffCtl.lifeTime * 0.8f);
                        }
                    }
                }
                else
                {
                    cdTimer.Renew();
                    if (cdTimer.canUse)
                    {

                        var emitParams = new ParticleSystem.EmitParams();
                        var zone = chara.shapeCollider.bounds.size;
                        // Two particles per level are emitted each timer interval, confined to the
                        // XY plane: positions get no depth offset and the velocity direction has z
                        // zeroed.
                        for (int i = 0; i < buffCtl.level * 2; i++)
                        {
       
                            emitParams.position = chara.shapeCollider.bounds.center + new Vector3(GameHelp.Random(-zone.x, zone.x), GameHelp.Random(-zone.y, zone.y), 0) * 0.5f;
                            var dir = GetFullAngleNormalizedV3();
                            dir.z = 0;
                            emitParams.velocity = dir * GameHelp.Random(0.1f, 1f);
                            emitParams.startLifetime = GameHelp.Random(0.25f, 1f);
                            emitParams.startSize = GameHelp.Random(0.1f, 0.35f) * (1f + buffCtl.level * 0.05f);
                            emitParams.startColor = Color.Lerp(new Color(1f, 0.6f, 1f,0.8f), new Color(0.3f, 0.75f, 1f, 0.8f), GameHelp.Random(0f,1f));
                            emitParams.rotation = GameHelp.Random(-360f, 360f);
                            effectCtl.parSys.Emit(emitParams, 1);
                        }
                        cdTimer.Use();
                    }
                }
            }
        }
    }
}
