/*
 * Lets callers hook Start, Update and OnDestroy without writing a component. Create adds a
 * MonoEvent to the GameManager object, runs awakeEvent at once if given, then stores the three
 * events. Unity's callbacks invoke each stored event with the component itself as the only
 * parameter.
 */
using UnityEngine;

public class MonoEvent : MonoBehaviour
{
    void Start()
    {
        if (startEvent != null)
            startEvent.Invoke(new object[] { this });
    }

    void Update()
    {
        if (updateEvent != null)
            updateEvent.Invoke(new object[] { this });
    }

    void OnDestroy()
    {
        if (onDestroyEvent != null)
            onDestroyEvent.Invoke(new object[] { this });
    }

    public EventInfo startEvent
    {
        get;
        set;
    }

    public EventInfo updateEvent
    {
        get;
        set;
    }

    public EventInfo onDestroyEvent
    {
        get;
        set;
    }

    /// <summary>
    /// awakeEvent runs inside Create, before the other events are assigned. Start only comes later
    /// in Unity's cycle, so startEvent is already set by then. Each call adds another component to
    /// the same GameManager object.
    /// </summary>
    public static MonoEvent Create(EventInfo startEvent, EventInfo updateEvent = null, EventInfo onDestroyEvent = null, EventInfo awakeEvent = null)
    {
        MonoEvent me = GameManager.instance.gameObject.AddComponent<MonoEvent>();
        if (awakeEvent != null)
            awakeEvent.Invoke(new object[] { me });
        me.startEvent = startEvent;
        me.updateEvent = updateEvent;
        me.onDestroyEvent = onDestroyEvent;
        return me;
    }
}
