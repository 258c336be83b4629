/*
 * Moves the object toward a stored target at constant speed v each frame, in world or local space
 * and, unless y is set, only across x and z. On arrival it snaps to the target, clears move and
 * fires the "end" event registered with AddEvent. Aim drops earlier events, while FastAim keeps
 * them.
 */
using UnityEngine;

/// <summary>
/// 朝目标点以速度v匀速移动,到达后停止(move为false)并调用"end"事件
/// </summary>
public class AimMove : MonoBehaviour
{
    public float v = 1;
    /// <summary>
    /// 移动中,到达或外部置false时停止
    /// </summary>
    public bool move;
    /// <summary>
    /// 为false时暂停移动(保留目标)
    /// </summary>
    public bool update = true;

    Vector3 aim;
    bool local;
    bool y;
    EventManager eventManager = new EventManager();

    public void AddEvent(EventInfo eventInfo)
    {
        eventManager.AddEvent(eventInfo);
    }

    /// <summary>
    /// 开始一次新的移动,清除上一次移动未触发的事件
    /// </summary>
    /// <param name="local">目标为本地坐标</param>
    /// <param name="y">也在y轴上移动</param>
    public void Aim(Vector3 aim, bool local = false, bool y = false)
    {
        eventManager.Clear();
        FastAim(aim, local, y);
    }

    /// <summary>
    /// 只更换目标点(持续跟随用),保留事件
    /// </summary>
    public void FastAim(Vector3 aim, bool local = false, bool y = false)
    {
        this.aim = aim;
        this.local = local;
        this.y = y;
        move = true;
    }

    void Update()
    {
        if (!move || !update)
            return;
        Vector3 position = local ? transform.localPosition : transform.position;
        Vector3 to = aim;
        // Without y the target takes the current height, so both the distance check and the motion
        // ignore any vertical gap.
        if (!y)
            to.y = position.y;
        Vector3 delta = to - position;
        float step = v * Game.RealDeltaTime();
        // Snapping once the gap fits in one step prevents overshoot. For example, v 2 over a 0.016
        // s frame gives a step of 0.032, so a remaining gap of 0.03 ends the move this frame.
        if (delta.magnitude <= step)
        {
            position = to;
            move = false;
        }
        else
        {
            position += delta.normalized * step;
        }
        if (local)
            transform.localPosition = position;
        else
            transform.position = position;
        // The event fires only after the final position is written, so listeners see the arrived
        // position.
        if (!move)
            eventManager.EventInvoke("end", this);
    }
}
