/*
 * Forwards this object's trigger callbacks to another component. Awake uses reflection to look up
 * OnTriggerStay, OnTriggerEnter and OnTriggerExit on script's type, whether public or not. Each
 * callback then invokes the matching method with the collider, so script gets trigger events from
 * colliders on this object. A method that is not found is skipped.
 */
using System.Reflection;
using UnityEngine;

public class ColliderEventCall : MonoBehaviour
{
    public MonoBehaviour script;

    MethodInfo onTriggerStayMethodInfo;
    MethodInfo onTriggerEnterMethodInfo;
    MethodInfo onTriggerExitMethodInfo;

    static BindingFlags bindingFlags
    {
        get
        {
            return BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        }
    }

    void Awake()
    {
        // script must be assigned before Awake, or GetType throws.
        onTriggerStayMethodInfo = script.GetType().GetMethod("OnTriggerStay", bindingFlags);
        onTriggerEnterMethodInfo = script.GetType().GetMethod("OnTriggerEnter", bindingFlags);
        onTriggerExitMethodInfo = script.GetType().GetMethod("OnTriggerExit", bindingFlags);
    }

    void OnTriggerStay(Collider collider)
    {
        if (onTriggerStayMethodInfo != null)
            onTriggerStayMethodInfo.Invoke(script, new object[] { collider });
    }

    void OnTriggerEnter(Collider collider)
    {
        if (onTriggerEnterMethodInfo != null)
            onTriggerEnterMethodInfo.Invoke(script, new object[] { collider });
    }

    void OnTriggerExit(Collider collider)
    {
        if (onTriggerExitMethodInfo != null)
            onTriggerExitMethodInfo.Invoke(script, new object[] { collider });
    }
}
