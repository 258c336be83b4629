/*
 * Each F component moves its transform by force * rate * delta in every FixedUpdate, where rate
 * falls linearly from 1 to 0 over aliveTime, and then destroys itself. Several F components can
 * stack on one object. CreateNewF clears the existing ones first and can end the force when the
 * CharaCtl lands after being airborne. BindAniSpeed scales the force's elapsed time by an
 * animation player's realSpeed for a limited time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 力:给对象一个在存活时间内线性衰减到0的速度(击退,抛出),时间可跟随动画播放器的速度(受击停顿)
/// </summary>
public class F : MonoBehaviour
{
    Vector3 force;
    float aliveTime;
    float timer;
    bool localState;
    bool destroyOnGrd;
    bool air;
    CharaCtl chara;
    float bindTime = float.MaxValue;
    float bindTimer;

    /// <summary>
    /// 绑定的动画播放器,绑定期间力的时间按其realSpeed流逝
    /// </summary>
    public SerializeAnimationPlayer bind { get; set; }

    public void BindAniSpeed(SerializeAnimationPlayer bind, float time)
    {
        this.bind = bind;
        bindTime = time;
        bindTimer = 0;
    }

    void FixedUpdate()
    {
        float delta = Game.RealFixedDeltaTime();
        if (bind != null)
        {
            // The bind length is measured in world time, because bindTimer advances before delta
            // is scaled; a realSpeed of 0 freezes the force meanwhile.
            if (bindTimer >= bindTime)
            {
                bind = null;
            }
            else
            {
                bindTimer += delta;
                delta *= bind.realSpeed;
            }
        }
        timer += delta;
        // For example, with aliveTime 0.5 and timer 0.1, rate is 0.8; the total travel is about
        // force * aliveTime / 2.
        float rate = 1 - timer / aliveTime;
        if (rate <= 0)
        {
            Destroy(this);
            return;
        }
        if (localState)
            transform.localPosition += force * rate * delta;
        else
            transform.position += force * rate * delta;
        //落地销毁(离开过地面后再着地)
        if (destroyOnGrd && chara != null)
        {
            // The force is removed only after the character has left the ground and landed again,
            // so starting grounded does not end it at once.
            if (!chara.ground)
                air = true;
            else if (air)
                Destroy(this);
        }
    }

    /// <summary>
    /// 叠加一个力
    /// </summary>
    /// <param name="aliveTime">力衰减到0的时间</param>
    /// <param name="localState">在本地坐标中移动</param>
    public static F CreateF(Transform trs, Vector3 force, float aliveTime, bool localState = false)
    {
        // AddComponent always adds a new F, so forces accumulate rather than replace each other.
        F f = trs.gameObject.AddComponent<F>();
        f.force = force;
        f.aliveTime = aliveTime;
        f.localState = localState;
        return f;
    }

    /// <summary>
    /// 移除对象上已有的力后施加新的力
    /// </summary>
    /// <param name="destroyOnGrd">角色离地后着地时移除</param>
    public static F CreateNewF(Transform trs, Vector3 force, float aliveTime, bool localState = false, bool destroyOnGrd = true)
    {
        RemoveAllF(trs);
        F f = CreateF(trs, force, aliveTime, localState);
        f.destroyOnGrd = destroyOnGrd;
        // If the object has no CharaCtl of its own, chara is null and the landing check is
        // skipped.
        f.chara = trs.GetComponent<CharaCtl>();
        return f;
    }

    public static IList<F> GetFList(GameObject obj)
    {
        return obj.GetComponents<F>();
    }

    /// <param name="immediate">立即移除(本帧不再作用)</param>
    public static void RemoveAllF(Transform trs, bool immediate = false)
    {
        foreach (F f in trs.GetComponents<F>())
        {
            // Destroy is deferred, so without immediate the old forces still act for the rest of
            // this frame.
            if (immediate)
                DestroyImmediate(f);
            else
                Destroy(f);
        }
    }
}
