/*
 * Base component that forwards Awake and Start to the overridable OnAwake and OnStart. It also
 * provides Get<T>, a cached lookup of a child Transform, its GameObject or a component on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonoScriptBase : MonoBehaviour
{
    private Dictionary<string, object> dic = new Dictionary<string, object>();

    void Awake()
    {
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    public virtual void OnAwake()
    {

    }

    public virtual void OnStart()
    {

    }

    /// <summary>
    /// 调用Transform下的组件,会自动找到目标中相应的组件,同时会将获得的组件存储在Dic中,第二次获取目标相同组件的时候直接从Dic获取
    /// 
    /// 使用方法1,获取目标为当前GameObject上的相应组件
    /// <code>
    /// testScript.Get&lt;UnityEngine.UI.Text&gt;();
    /// </code>
    /// 使用方法2,获取目标为当前Game对象下名为child的游戏对象上的Text组件.
    /// <code>
    /// testScript.Get&lt;UnityEngine.UI.Text&gt;("child/childchild");
    /// </code>
    /// </summary>
    public T Get<T>(string name = "")
    {
        // The cache key is the short type name plus the path, so Get<Text>("child") uses
        // "Textchild".
        System.Type type = typeof(T);

        string nameDic = type.Name + name;
        Transform target = name == string.Empty ? transform : transform.Find(name);
        // A key is filled only once; later calls return the stored object without searching again.
        // If the path is not found and nothing was cached, the dictionary indexer below throws. A
        // missing component is cached as null.
        if (target != null && !dic.ContainsKey(nameDic))
        {
            object tg = null;
            if (type == typeof(Transform))
            {
                tg = target;
            }
            else if (type == typeof(GameObject))
            {
                tg = target.gameObject;
            }
            else
            {
                tg = target.GetComponent(type);
            }
            dic.Add(nameDic, tg);
        }
        return (T)dic[nameDic];
    }

}
