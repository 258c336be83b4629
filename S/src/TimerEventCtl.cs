/*
 * Runs an EventInfo once after time seconds, counted with Game.RealDeltaTime(true), from a
 * component added to GameManager.instance's GameObject.
 */
using UnityEngine;

public class TimerEventCtl : MonoBehaviour
{
    protected EventInfo eventInfo;
    float timer;
    float time;

    private void Update()
    {
        var rate = timer / time;
        if (rate >= 1)
        {
            // timer resets before OnTime, so a subclass whose OnTime does not destroy the
            // component fires again every time seconds.
            timer = 0;
            OnTime();
        }
        else
        {
            timer += Game.RealDeltaTime(true);
        }
    }

    protected virtual void OnTime()
    {
        eventInfo.Invoke();
        Destroy(this);
    }

    public static TimerEventCtl Create(float time, EventInfo eventInfo)
    {
        return Create<TimerEventCtl>(time, eventInfo);
    }

    protected static T Create<T>(float time, EventInfo eventInfo) where T : TimerEventCtl
    {
        var timeControl = GameManager.instance.gameObject.AddComponent<T>();
        timeControl.time = time;
        timeControl.eventInfo = eventInfo;
        return timeControl;
    }
}
