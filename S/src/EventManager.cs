/*
 * Keeps an ordered list of EventInfo entries and dispatches calls to them, passing the same
 * arguments to each entry as invocation arguments. Entries can be removed by reference, by tag, or
 * during dispatch. EventInvoke with a tag removes each matching entry after calling it, while
 * EventInvokeCheckRemove removes only those whose callback returns true. A null tag matches every
 * entry in both.
 */
using System.Collections.Generic;

/// <summary>
/// 事件调度管理器
/// </summary>
public class EventManager
{
    public EventManager()
    {

    }

    /// <summary>
    /// 添加事件
    /// </summary>
    /// <param name="eventInfo"></param>
    public void AddEvent(EventInfo eventInfo)
    {
        eventInfoList.Add(eventInfo);
    }
    /// <summary>
    /// 移除事件
    /// </summary>
    /// <param name="eventInfo"></param>
    public void RemoveEvent(EventInfo eventInfo)
    {
        eventInfoList.Remove(eventInfo);
    }
    public void RemoveEvent(string tag)
    {
        for (int i = 0; i < eventInfoList.Count; i++)
        {
            var e = eventInfoList[i];
            if (e.tag == tag)
            {
                eventInfoList.RemoveAt(i);
                // Stepping back one index after RemoveAt keeps the next element, which has shifted
                // into slot i, from being skipped.
                i--;
            }
        }
    }
    /// <summary>
    /// 清空所有事件
    /// </summary>
    public void Clear()
    {
        eventInfoList.Clear();
    }
    //事件列表
    public List<EventInfo> eventInfoList = new List<EventInfo>();

    /// <summary>
    /// 事件调用
    /// </summary>
    public void EventInvoke(params object[] objs)
    {
        for (int i = 0; i < eventInfoList.Count; i++)
        {
            var eventInfo = eventInfoList[i];
            // Null entries are skipped here, and every entry stays in the list after being called.
            if (eventInfo != null) eventInfo.Invoke(objs);
        }
    }

    /// <summary>
    /// 事件调用 并移除
    /// </summary>
    public bool EventInvoke(string tag, params object[] objs)
    {
        bool has = false;
        for (int i = 0; i < eventInfoList.Count; i++)
        {
            var eventInfo = eventInfoList[i];
            if (tag == null || eventInfo.tag == tag)
            {
                eventInfo.Invoke(objs);
                has = true;
                if (eventInfoList.Count > 0)
                {
                    eventInfoList.RemoveAt(i);
                    i--;
                }
                else
                {
                    break;
                }
            }
        }
        return has;
    }

    /// <summary>
    /// 事件调用（有返回值且为真移除）
    /// </summary>
    public bool EventInvokeCheckRemove(string tag, params object[] objs)
    {
        bool has = false;
        for (int i = 0; i < eventInfoList.Count; i++)
        {
            var eventInfo = eventInfoList[i];
            if (tag == null || eventInfo.tag == tag)
            {
                has = true;
                var re = eventInfo.Invoke(objs);
                // Only a boxed true removes the entry; null, false or any non-bool result keeps
                // it. The return value reports whether any entry matched the tag, not whether any
                // was removed.
                if (re is bool && (bool)re)
                {
                    eventInfoList.RemoveAt(i);
                    i--;
                }
            }
        }
        return has;
    }
}
