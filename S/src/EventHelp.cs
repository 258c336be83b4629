/*
 * Times one call of an EventInfo, an arbitrary delegate or a parameterless Event. It resets and
 * starts one shared static Stopwatch around the call, then logs the elapsed seconds.
 */
using System.Diagnostics;

/// <summary>
/// 事件工具
/// </summary>
public static class EventHelp
{
    public delegate void Event();
    private static Stopwatch stopwatch = new Stopwatch();

    /// <summary>
    /// 计算执行时间
    /// </summary>
    /// <param name="eventInfo"></param>
    public static void StopWatch(EventInfo eventInfo)
    {
        stopwatch.Reset();
        stopwatch.Start();
        eventInfo.Invoke();
        stopwatch.Stop();
        // Whole milliseconds are scaled to seconds, so 1500 ms logs as 1.5 followed by 秒, and a
        // call shorter than 1 ms logs 0.
        Msg.Log(stopwatch.ElapsedMilliseconds * 0.001f + "秒");
    }

    public static void StopWatch(System.Delegate func)
    {
        stopwatch.Reset();
        stopwatch.Start();
        func.DynamicInvoke();
        stopwatch.Stop();
        Msg.Log(stopwatch.ElapsedMilliseconds * 0.001f + "秒");
    }
    public static void StopWatch(Event e)
    {
        stopwatch.Reset();
        stopwatch.Start();
        e();
        stopwatch.Stop();
        Msg.Log(stopwatch.ElapsedMilliseconds * 0.001f + "秒");
    }
}
