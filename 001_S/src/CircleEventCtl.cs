using UnityEngine;

/// <summary>
/// 循环计时事件:每隔time秒调用一次事件(调用参数0为本组件),直到组件被销毁
/// </summary>
public class CircleEventCtl : MonoBehaviour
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
            eventInfo.Invoke(this);
        }
        else
        {
            timer += Game.RealDeltaTime(true);
        }
    }

    public static CircleEventCtl Create(float time, EventInfo eventInfo)
    {
        var circleControl = GameManager.instance.gameObject.AddComponent<CircleEventCtl>();
        circleControl.time = time;
        circleControl.eventInfo = eventInfo;
        return circleControl;
    }
}
