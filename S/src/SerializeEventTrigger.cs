/*
 * Routes pointer, physics and UI-control events to registered callbacks. AddEvent sorts a delegate
 * by its exact type. The SET pointer and collider delegate types are combined into matching
 * multicast fields, fired from BtnStay, BtnUp and the Unity trigger and collision messages; any
 * other delegate goes into eventList. In OnStart, if eventList is non-empty, one listener is
 * attached to the detected Button, InputField, Scrollbar, Slider or Toggle. Each UI event then
 * runs EventCall, which picks arguments for every target by its parameter count. Targets added
 * after OnStart still run on that listener, but an empty eventList at OnStart attaches none.
 */
using S.Serialize;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 可序列化事件触发器
/// </summary>
public class SerializeEventTrigger : BaseCtl
{
    [System.Serializable]
    public class EventTargetInfo
    {
        public EventTargetInfo()
        {
        }
        /// <summary>
        /// When func is set it is called directly and method is ignored; otherwise method is looked
        /// up by name among scrpit's public methods.
        /// </summary>
        public System.Delegate func { get; set; }
        public MonoBehaviour scrpit;
        public string method = string.Empty;
    }

    public UIBehaviour uiBehavior;  //ui行为
    /// <summary>
    /// Passed as the first argument to two- and three-parameter eventList targets and to the ID
    /// variants of the stay and up events, so several triggers can share one handler.
    /// </summary>
    public int id;  //标识 便于区分不同 同种
    SET.PointStayEvent stayEvent; //停留事件
    SET.IDPointStayEvent idStayEvent; //停留事件
    SET.PointUpEvent upEvent;
    SET.IDPointUpEvent idUpEvent;
    SET.ColliderStayEvent colliderStayEvent;   //触碰物体 停留事件
    SET.ColliderExitEvent colliderExitEvent;
    SET.CollisionStayEvent collisionStayEvent;
    SET.CollisionExitEvent collisionExitEvent;
    public List<EventTargetInfo> eventList = new List<EventTargetInfo>();//事件调用列表

    public override void BtnStay()
    {
        if (stayEvent != null) stayEvent(position);
        if (idStayEvent != null) idStayEvent(id, position);
    }
    public override void BtnUp()
    {
        if (upEvent != null) upEvent(position);
        if (idUpEvent != null) idUpEvent(id, position);
    }

    /// <summary>
    /// Checks Button, Slider, Scrollbar, InputField and Toggle in that order and keeps the first
    /// one found; uiBehavior stays null if none is present.
    /// </summary>
    public void RenewUIBehavior()
    {
        //按钮
        uiBehavior = GetComponent<Button>();
        if (uiBehavior == null) uiBehavior = GetComponent<Slider>();
        if (uiBehavior == null) uiBehavior = GetComponent<Scrollbar>();
        if (uiBehavior == null) uiBehavior = GetComponent<InputField>();
        if (uiBehavior == null) uiBehavior = GetComponent<Toggle>();
    }

    void EventCall(object obj)
    {
        foreach (var v in eventList)
        {
            // Entries without scrpit are skipped, even when func is set.
            if (v.scrpit != null)
            {
                var func = (System.Reflection.MethodInfo)null;
                if (v.func != null)
                {
                    // For a stored delegate, Method only supplies the parameter list; the call
                    // itself goes through DynamicInvoke, so the delegate's own target is used.
                    func = v.func.Method;
                }
                else
                {
                    func = v.scrpit.GetType().GetMethod(v.method);
                }

                if (func != null)
                {
                    object[] arr = null;
                    var pi = func.GetParameters();
                    var len = pi.Length;
                    // Argument layouts: with a value, 1 parameter gets (value), 2 get (id, value)
                    // and 3 get (id, value, uiBehavior). With no value, 2 parameters get (id,
                    // uiBehavior) and any other count gets (id). Example: a Button click passes
                    // null, so a one-parameter handler receives id.
                    if (len > 0)
                    {
                        if (obj != null)
                        {
                            if (len == 1)
                                arr = new object[] { obj };
                            else if (len == 2)
                                arr = new object[] { id, obj };
                            else if (len == 3)
                                arr = new object[] { id, obj, uiBehavior };
                        }
                        else
                        {
                            if (len == 2)
                                arr = new object[] { id, uiBehavior };
                            else
                                arr = new object[] { id };
                        }
                    }
                    if (v.func != null) v.func.DynamicInvoke(arr);
                    else func.Invoke(v.scrpit, arr);
                }
            }
        }
    }

    public void AddEvent(MonoBehaviour script, //脚本
      System.Delegate func
        )
    {
        // Matching uses the exact runtime type, so a delegate of another type with the same
        // signature falls through to eventList.
        var t = func.GetType();
        if (t == typeof(SET.PointStayEvent))
        {
            stayEvent += func as SET.PointStayEvent;
        }
        else if (t == typeof(SET.IDPointStayEvent))
        {
            idStayEvent += func as SET.IDPointStayEvent;
        }
        else if (t == typeof(SET.PointUpEvent))
        {
            upEvent += func as SET.PointUpEvent;
        }
        else if (t == typeof(SET.IDPointUpEvent))
        {
            idUpEvent += func as SET.IDPointUpEvent;
        }
        else if (t == typeof(SET.ColliderStayEvent))
        {
            colliderStayEvent += func as SET.ColliderStayEvent;
        }
        else if (t == typeof(SET.ColliderExitEvent))
        {
            colliderExitEvent += func as SET.ColliderExitEvent;
        }
        else if (t == typeof(SET.CollisionStayEvent))
        {
            collisionStayEvent += func as SET.CollisionStayEvent;
        }
        else if (t == typeof(SET.CollisionExitEvent))
        {
            collisionExitEvent += func as SET.CollisionExitEvent;
        }
        else
        {

            // uiBehavior is detected on the first eventList registration so OnStart knows which
            // control to hook.
            if (uiBehavior == null)
                RenewUIBehavior();
            EventTargetInfo eti = new EventTargetInfo();
            eti.func = func;
            eti.scrpit = script;
            // method stays empty because func is set, so EventCall never looks the method up by
            // name.
            eti.method = string.Empty;
            eventList.Add(eti);
        }
    }
    public override void BtnDown()
    {
        base.BtnDown();
    }

    public override void OnAwake()
    {
        Bind(Camera.main);
    }

    /// <summary>
    /// Unity sends these trigger and collision messages for contacts on this GameObject; each
    /// forwards only when something is registered.
    /// </summary>
    void OnTriggerStay(Collider collider)
    {
        if (colliderStayEvent != null) colliderStayEvent(collider);
    }
    void OnTriggerExit(Collider collider)
    {
        if (colliderExitEvent != null) colliderExitEvent(collider);
    }
    void OnCollisionStay(Collision collision)
    {
        if (collisionStayEvent != null) collisionStayEvent(collision);
    }
    void OnCollisionExit(Collision collision)
    {
        if (collisionExitEvent != null) collisionExitEvent(collision);
    }

    public override void OnStart()
    {

        if (eventList.Count > 0)
        {
            // The exact type is compared, so a subclass of these controls gets no listener.
            var type = uiBehavior.GetType();

            if (type == typeof(Button))
            {
                Button btn = (Button)uiBehavior;
                btn.onClick.AddListener(() =>
                {
                    EventCall(null);
                });
            }
            else if (type == typeof(InputField))
            {
                InputField inputField = (InputField)uiBehavior;
                // The new text is forwarded on every change, so a one-parameter handler receives
                // the string.
                inputField.onValueChange.AddListener((str) =>
                {
                    EventCall(str);
                });
            }
            else if (type == typeof(Scrollbar))
            {
                Scrollbar scrollbar = (Scrollbar)uiBehavior;

                scrollbar.onValueChanged.AddListener((value) =>
                {
                    EventCall(value);
                });
            }
            else if (type == typeof(Slider))
            {
                Slider slider = (Slider)uiBehavior;

                slider.onValueChanged.AddListener((value) =>
                {
                    EventCall(value);
                });
            }
            else if (type == typeof(Toggle))
            {
                Toggle toggle = (Toggle)uiBehavior;

                // Slider and Scrollbar forward a float and Toggle a bool, boxed into EventCall's
                // object argument.
                toggle.onValueChanged.AddListener((value) =>
                {
                    EventCall(value);
                });
            }
        }
    }
}
