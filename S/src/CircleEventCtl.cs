/*
 * Subclass of TimerEventCtl whose OnTime invokes the stored event with the component itself, and
 * whose Create forwards to the base generic factory.
 */
using UnityEngine;

/// <summary>
/// 循环计时事件:每隔time秒调用一次事件(调用参数0为本组件),直到组件被销毁
/// </summary>
public class CircleEventCtl : TimerEventCtl
{
    protected override void OnTime()
    {
        eventInfo.Invoke(this);
    }

    public static new CircleEventCtl Create(float time, EventInfo eventInfo)
    {
        return Create<CircleEventCtl>(time, eventInfo);
    }
}
