/*
 * Puts one instance of this component on the main camera the first time Check is called. Each
 * Unity frame, it runs one queued reply callback and then invokes and clears the events added
 * through CreateEventInfo.
 */
using UnityEngine;
using S.Net;

public class NetEventControler : MonoBehaviour
{
    static NetEventControler instance = null;
    static EventManager eventManger = new EventManager();
    public static void Check()
    {
        if(instance == null)
        {
            instance = Camera.main.gameObject.AddComponent<NetEventControler>();
        }
    }
    public static void CreateEventInfo (EventInfo eventInfo)
    {
        lock ( eventManger ) eventManger.AddEvent ( eventInfo );
    }

    void Update ()
    {
        NetDelegateEventManager.CheckExecuteEvent ();
        lock ( eventManger )
        {
            eventManger.EventInvoke ();
            eventManger.Clear ();
        }
    }
}
