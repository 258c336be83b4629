/*
 * Draws a laser from this object's position to an aim point, and fires an event for characters the
 * beam touches. Each tick, Renew eases the aim point toward the target set by AimPositionLerp. It
 * then stretches and turns the beam to reach that point and moves the end particle effect there.
 * Each collider staying in the trigger is recorded after its first event, and the record is
 * cleared each time the cooldown is ready. Create builds the beam and its end effect from named
 * prefabs, and OnDestroy removes the effect later through a queued task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class LaserCtl : MonoBehaviour
{
    //记录已触发的碰撞体
    List<Transform> trsList = new List<Transform>();
    //触发事件
    EventInfo triggerEvent;
    //激光最终点位置
    [HideInInspector] public Vector3 aimPosition;
    //激光最终位置lerp速度
    public float aimLerpSpeed = 5;
    //激光最终位置lerp目标点
    Vector3 lerpPos;
    //激光终点粒子效果
    EffectCtl endParCtl;
    //激光检测触发CD
    CDTimer triggerCDTimer = new CDTimer(0.5f);
    private void OnDestroy()
    {
        if (endParCtl != null)
        {
            endParCtl.parSys.Stop();
            // Particles stop now, and the effect object is destroyed through a queued task rather
            // than together with the laser.
            GameManager.AddTask(1, new EventInfo(destroyEndParEvent, "", endParCtl));
        }
    }
    private void OnTriggerStay(Collider aimCollider)
    {
        if (aimCollider.transform != null)
        {
            // With no trigger event nothing is recorded, so colliders are only tracked when there
            // is an event to fire.
            if (triggerEvent != null && !trsList.Contains(aimCollider.transform))
            {
                CharaCtl charaCtl = CharaCtl.TransformFindCharaCtl(aimCollider.transform);
                Vector3 trgPos = aimCollider.ClosestPointOnBounds(transform.position);
                if (charaCtl != null)
                {
                    // Argument order follows the Create doc: hit point, collider, this laser,
                    // character.
                    triggerEvent.Invoke(trgPos, aimCollider, this, charaCtl);
                }
                // Colliders with no character are recorded too, so they are skipped until the next
                // clear.
                trsList.Add(aimCollider.transform);
            }
        }
    }
    void Renew()
    {
        triggerCDTimer.Renew();
        if (triggerCDTimer.canUse)
        {
            // Forgetting the recorded colliders lets each one fire again after the cooldown.
            trsList.Clear();
            triggerCDTimer.Use();
        }
        if (endParCtl != null)
        {
            // The effect is placed before the lerp step, so it trails the beam tip by one step.
            endParCtl.transform.position = aimPosition;
        }
        // Unclamped, so a factor above 1 overshoots. For example, 0.02 × 5 = 0.1 moves 10% of the
        // remaining distance per tick.
        aimPosition = Vector3.LerpUnclamped(aimPosition, lerpPos, Game.RealDeltaTime() * aimLerpSpeed);
        // Length on local Y equals the distance to the aim point, and the 90° turn about X below
        // lines that scaled axis up with the facing from LookAt.
        GameHelp.SetLocalScaleY(transform, (aimPosition - transform.position).magnitude);
        transform.LookAt(aimPosition, Vector3.up);
        transform.localEulerAngles += Vector3.right * 90;
    }
    void FixedUpdate()
    {
        if (Game.isEditorAndNoPlaying) return;
        Renew();
    }
    void Update()
    {
        if (Game.isEditorAndNoPlaying)
        {
            // Outside play mode only Update drives Renew, while in play only FixedUpdate does.
            Renew();
        }
    }

    /// <summary>
    /// 对激光最终d点进行插值
    /// </summary>
    public void AimPositionLerp(Vector3 lerpPos)
    {
        this.lerpPos = lerpPos;
    }

    /// <summary>
    /// 创建一个激光单体
    /// </summary>
    /// <param name="triggerEvent">参数传递: 0 = 碰撞点 1 = 碰撞体 2 = 激光类 3 = 持有碰撞体的角色类 </param>
    public static LaserCtl Create(string laserName, string endParName, EventInfo triggerEvent = null)
    {
        LaserCtl ctl = Game.Instantiate<LaserCtl>(Game.EObj(laserName));
        EffectCtl effectCtl = Game.Instantiate<EffectCtl>(Game.EObj("ParSys/" + endParName));
        effectCtl.gameObject.AddComponent<AutoOrder>();
        ctl.endParCtl = effectCtl;
        ctl.triggerEvent = triggerEvent;
        GameManager.SetObjParent(ctl, false);
        return ctl;
    }
    public static LaserCtl Create(string laserName, string endParName, Vector3 position, Vector3 aimPoint, EventInfo triggerEvent = null)
    {
        LaserCtl ctl = Create(laserName, endParName, triggerEvent);
        ctl.transform.position = position;
        ctl.aimPosition = aimPoint;
        ctl.lerpPos = aimPoint;
        // Renew runs at once so scale, facing and effect position are already correct before the
        // first tick.
        ctl.Renew();
        return ctl;
    }
    static GeneralEvent destroyEndParEvent = new GeneralEvent(new Action<EventInfo>(e =>
    {
        // Parameter 0 is the end effect passed in by OnDestroy.
        EffectCtl effectCtl = e.GetParams<EffectCtl>(0);
        Destroy(effectCtl.gameObject);
    }));
}
