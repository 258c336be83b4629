using UnityEngine;

public class TimerEventCtl : MonoBehaviour
{
    EventInfo eventInfo;
    float timer;
    float time;

    private void Update()
    {
        var rate = timer / time;
        if (rate >= 1)
        {
            timer = 0;
            eventInfo.Invoke();
            Destroy(this);
        }
        else
        {
            timer += Game.RealDeltaTime(true);
        }
    }

    public static TimerEventCtl Create(float time, EventInfo eventInfo)
    {
        var timeControl = GameManager.instance.gameObject.AddComponent<TimerEventCtl>();
        timeControl.time = time;
        timeControl.eventInfo = eventInfo;
        return timeControl;
    }
}
