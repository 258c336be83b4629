// Stands in for the Unity engine: Object (fake null), GameObject, Component, Behaviour, MonoBehaviour and the coroutine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Object takes the next id from EngineLoop, and one that is neither a GameObject nor a
    /// component is also registered in EngineLoop.assets. A new GameObject registers itself in
    /// EngineLoop.gameObjects and starts with its Transform. AddComponent first adds what
    /// RequireComponent asks for, then registers a MonoBehaviour and activates it at once if its
    /// object is active in the hierarchy. SetActive tells EngineLoop only when activeInHierarchy
    /// actually flips. A destroyed object compares equal to null and reads as false.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal int m_id;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal string m_name = "";

        public Object()
        {
            m_id = ++EngineLoop.nextId;
            if (!(this is GameObject || this is Component)) EngineLoop.assets.Add(this, null);
        }

        public string name
        {
            get => this is Component c && c.m_go != null ? c.m_go.m_name : m_name;
            set { if (this is Component c && c.m_go != null) c.m_go.m_name = value; else m_name = value; }
        }
        public int GetInstanceID() => m_id;
        public override int GetHashCode() => m_id;
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, null) || ReferenceEquals(b, null) ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj) { if (Alive(obj)) EngineLoop.ScheduleDestroy(obj); }
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static Object Instantiate(Object original) => EngineLoop.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => EngineLoop.Clone(original, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => EngineLoop.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindObjects(typeof(T), false).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_comps = new List<Component>();
        [NonSerialized] internal Transform m_trs;
        [NonSerialized] internal bool m_activeSelf = true, m_asset;
        [NonSerialized] internal int m_layer;
        [NonSerialized] internal string m_tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            EngineLoop.gameObjects.Add(this);
            m_trs = new Transform { m_go = this };
            m_comps.Add(m_trs);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => m_trs;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted here, unlike Unity, which allows only layers 0 to 31.
        /// </summary>
        public int layer { get => m_layer; set => m_layer = value; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws on setting a
        /// tag that is not defined.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_trs.m_parent == null ? !m_asset : m_trs.m_parent.m_go.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_destroyed) return null;
            if (type == typeof(Transform)) return m_trs;
            if (type == typeof(RectTransform)) return m_trs as RectTransform ?? RectTransform.Replace(m_trs);
            foreach (var a in type.GetCustomAttributes(true))
                if (a.GetType().Name == "RequireComponent")
                    foreach (var f in a.GetType().GetFields())
                        if (f.GetValue(a) is Type req && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
                if (activeInHierarchy) EngineLoop.Activate(mb);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => EngineLoop.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_trs; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy && t.m_go.GetComponent(type) is Component c) return c;
            return null;
        }

    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_trs;
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_awoken && m_go != null && m_go.activeInHierarchy && !m_destroyed)
                    EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_go != null && m_go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
    }

    public class ScriptableObject : Object
    {
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: the iterator, its owner and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int waitKind, yieldFrame;   // 0 next frame, 1 seconds, 2 end of frame, 3 other coroutine
        internal float until;
        internal Coroutine child;
        internal void Stop() { done = true; EngineLoop.coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
