/*
 * Spawns a kinematic trigger box through Create and parents it under bindTrs or
 * GameManager.objRoot. FixedUpdate counts its lifetime in world-scaled fixed time. The trigger
 * callbacks route hits through Check. Check skips colliders already in hitList, then sends hits on
 * a character's shapeCollider to onCollisionEventManager and hits on SceneObj-tagged colliders to
 * onCollisionSceneObjEvent. SetSleepTime freezes the lifetime counter without stopping collision
 * checks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时碰撞盒(标签"Box"):碰到角色时以(碰撞点,碰撞体,本盒子,角色)调用碰撞事件,
/// 存在time秒(float.MaxValue为永久,0为只检测一次),到时调用结束事件后销毁
/// </summary>
public class ColliderCtl : MonoBehaviour
{
    public enum CheckType
    {
        Stay,
        Enter,
    }

    /// <summary>
    /// Stay:停留期间都检测 Enter:只在进入时检测
    /// </summary>
    public CheckType checkType;
    /// <summary>
    /// 为真时不记录已碰撞的对象,可重复触发
    /// </summary>
    public bool unAddList;

    public Collider bindCollider { get; set; }
    public EventManager onCollisionEventManager = new EventManager();
    /// <summary>
    /// 碰到场景物体时调用(碰撞点,本盒子)
    /// </summary>
    public EventInfo onCollisionSceneObjEvent;

    EventInfo timeEndEvent;
    float time;
    float timer;
    float sleepTime;
    List<Collider> hitList = new List<Collider>();

    /// <summary>
    /// 受击停顿:期间存在时间暂停
    /// </summary>
    public void SetSleepTime(float sleepTime)
    {
        this.sleepTime = sleepTime;
    }

    void FixedUpdate()
    {
        float delta = Game.RealFixedDeltaTime();
        // While sleeping the timer does not advance, and neither does it on the step where
        // sleepTime crosses zero.
        if (sleepTime > 0)
        {
            sleepTime -= delta;
        }
        else if (timer >= time)
        {
            // Because timer starts at 0, time 0 takes this branch on the first FixedUpdate with no
            // sleep left, so the box lives about one physics step.
            if (timeEndEvent != null)
                timeEndEvent.Invoke(this);
            Destroy(gameObject);
            //本帧剩余的物理步内不再计时(仍可碰撞)
            enabled = false;
        }
        else
        {
            timer += delta;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Check(other);
    }

    void OnTriggerStay(Collider other)
    {
        if (checkType == CheckType.Stay)
            Check(other);
    }

    void Check(Collider other)
    {
        // With unAddList true nothing is recorded, so in Stay mode an overlapping collider fires
        // again on every physics step.
        if (hitList.Contains(other))
            return;
        // The collider is recorded before its kind is tested, so one that matches neither branch
        // is also ignored from then on.
        if (!unAddList)
            hitList.Add(other);
        // The hit point is the point on the other collider's bounds nearest this box's center.
        Vector3 point = other.ClosestPointOnBounds(bindCollider.bounds.center);
        CharaCtl chara = other.GetComponentInParent<CharaCtl>();
        // Only the character's shapeCollider counts as a character hit; other colliders under the
        // same CharaCtl fall through to the SceneObj tag test.
        if (chara != null && other == chara.shapeCollider)
            onCollisionEventManager.EventInvoke(point, other, this, chara);
        else if (other.tag == "SceneObj" && onCollisionSceneObjEvent != null)
            onCollisionSceneObjEvent.Invoke(point, this);
    }

    public static ColliderCtl Create(Vector3 position, Vector3 size, EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // A Rigidbody is needed for trigger messages; it is made kinematic so physics does not
        // move the box.
        var obj = new GameObject("ColliderCtl", typeof(Rigidbody), typeof(BoxCollider));
        obj.tag = "Box";
        obj.GetComponent<Rigidbody>().isKinematic = true;
        var ctl = obj.AddComponent<ColliderCtl>();
        var box = obj.GetComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        ctl.bindCollider = box;
        ctl.onCollisionEventManager.AddEvent(collisionEvent);
        ctl.timeEndEvent = timeEndEvent;
        ctl.time = time;
        GameHelp.SetAbsParent(obj.transform, bindTrs != null ? bindTrs : GameManager.objRoot);
        // Position is assigned after parenting, so it is a world position whatever the parent is.
        obj.transform.position = position;
        return ctl;
    }

    /// <summary>
    /// 范围盒:边长为range两倍的正方盒
    /// </summary>
    public static ColliderCtl Create(Vector3 position, float range, EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // For example, range 1.5 gives a box of size (3, 3, 3).
        return Create(position, Vector3.one * range * 2, collisionEvent, timeEndEvent, time, bindTrs);
    }
}
