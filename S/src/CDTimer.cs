/// <summary>
/// Cooldown timer that starts not ready and adds frame time on each Renew call, reporting readiness
/// through canUse; Use restarts the count, and Complete forces readiness without firing the event.
/// </summary>
public class CDTimer
{
    public float timer;
    public float cdTime;
    bool complete;
    EventInfo eventInfo;
    public bool lockState;

    public bool timeScaleEnable = true;

    public CDTimer(float cdTime,EventInfo eventInfo=null,bool timeSacle=true)
    {
        timer = 0;
        this.cdTime = cdTime;
        this.eventInfo = eventInfo;
        timeScaleEnable = timeSacle;
    }

    public bool canUse
    {
        get
        {
            return complete;
        }
    }

    public void Use()
    {
        complete = false;
        timer = 0;
    }

    public void Complete()
    {
        complete = true;
        timer = cdTime;
    }

    public float rate
    {
        get
        {
            return timer / cdTime;
        }
    }

    /// <summary>
    /// Completion lands one call after timer reaches cdTime: with cdTime 1 and 0.4 per frame, timer
    /// goes 0.4, 0.8, 1.2, then the fourth call sets complete and fires eventInfo once.
    /// </summary>
    public void Renew()
    {
        if (!lockState && !complete)
        {
            if (timer >= cdTime)
            {
                complete = true;
                if(eventInfo!=null)
                eventInfo.Invoke();
            }
            else timer += Game.RealDeltaTime(timeScaleEnable);
        }
    }

    public void Execute()
    {
        if (eventInfo != null)
            eventInfo.Invoke();
    }
}
