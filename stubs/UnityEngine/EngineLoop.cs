// Stands in for the Unity engine: the player loop (messages, coroutines, deferred destroy, cloning) and the driver used by start/ and tests/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Drives the stand-in: runs frames, feeds input and points Application's paths. Used only by start/ and tests/.</summary>
    public static class EngineLoop
    {
        internal static int nextId;
        internal static ConditionalWeakTable<Object, object> assets = new();
        internal static List<GameObject> gameObjects = new();
        internal static List<MonoBehaviour> behaviours = new();
        internal static List<Coroutine> coroutines = new();
        static List<Object> pendingDestroy = new();
        static double fixedAccum, time, fixedTime, unscaledTime;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void SetPaths(string persistentDataPath, string streamingAssetsPath, bool isEditor)
        {
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.isEditor = isEditor;
        }

        /// <summary>Holds a key (or Mouse0..Mouse6 for mouse buttons) down from the next frame on.</summary>
        public static void Press(KeyCode key) => Input.pendDown.Add(key);
        /// <summary>Lets a held key go at the next frame.</summary>
        public static void Release(KeyCode key) => Input.pendUp.Add(key);
        /// <summary>Presses a key for exactly the next frame.</summary>
        public static void Tap(KeyCode key) { Input.pendDown.Add(key); Input.tapped.Add(key); }

        /// <summary>Runs one frame: input edges, Time, Start, FixedUpdate steps with physics, Update, coroutines, LateUpdate, OnGUI, destroys, end-of-frame coroutines.</summary>
        public static void RunFrame(float deltaTime)
        {
            Input.NextFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            float dt = Math.Min(deltaTime, 1f / 3) * Time.timeScale;
            Time.deltaTime = dt;
            Time.time = (float)(time += dt);
            ForEach(null);
            fixedAccum += dt;
            while (fixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEach("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            ForEach("Update");
            RunCoroutines(false);
            ForEach("LateUpdate");
            // OnGUI is sent once a frame here, with no GUI events; Unity sends it more than once a
            // frame, for layout, repaint and each input event.
            ForEach("OnGUI");
            ProcessDestroys();
            RunCoroutines(true);
            ProcessDestroys();
        }

        /// <summary>Destroys every object and clears all engine state (for tests).</summary>
        public static void Reset()
        {
            foreach (var g in gameObjects.ToArray()) if (g.m_trs.m_parent == null) DestroyNow(g);
            gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            assets = new();
            fixedAccum = time = fixedTime = unscaledTime = 0;
            QuitRequested = false;
            Application.ClearLogHandlers();
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = 0;
            Time.frameCount = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear(); Input.pendDown.Clear(); Input.pendUp.Clear(); Input.tapped.Clear();
            Input.mousePosition = Vector3.zero;
            Physics.Reset();
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> msgCache = new();
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Finds a message method by name, starting at the concrete type and taking the first match up the chain.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (msgCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Inst).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return msgCache[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string name, object[] args = null)
        {
            var m = FindMessage(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : args ?? new object[1]); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            catch (ArgumentException e) { Debug.LogException(e, mb); }
        }

        /// <summary>Calls one message on every live, enabled behaviour of an active object; Start comes first, at the frame's start or before Update (name null: only Start).</summary>
        static void ForEach(string name)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_awoken || !mb.enabled || !mb.m_go.activeInHierarchy) continue;
                if (!mb.m_started)
                {
                    if (name != null && name != "Update") continue;
                    mb.m_started = true;
                    Send(mb, "Start");
                    if (mb.m_destroyed || !mb.enabled || !mb.m_go.activeInHierarchy) continue;
                }
                if (name != null) Send(mb, name);
            }
        }

        // ---- activation ----
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.m_destroyed && mb.m_go.activeInHierarchy) Send(mb, "OnEnable");
        }

        static void Collect(GameObject go, List<GameObject> list, bool onlyActiveSelf)
        {
            list.Add(go);
            foreach (var c in go.m_trs.m_children) if (!onlyActiveSelf || c.m_go.m_activeSelf) Collect(c.m_go, list, onlyActiveSelf);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through a subtree whose activeInHierarchy just changed.</summary>
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            var list = new List<GameObject>();
            Collect(go, list, true);
            foreach (var g in list)
                foreach (var mb in g.m_comps.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_destroyed) continue;
                    if (nowActive) { if (g.activeInHierarchy) Activate(mb); }
                    else
                    {
                        if (mb.m_awoken && mb.enabled) Send(mb, "OnDisable");
                        foreach (var co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
                    }
                }
        }

        internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (var c in go.m_comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            foreach (var t in go.m_trs.m_children.ToArray())
                if (includeInactive || t.m_go.m_activeSelf)
                    foreach (var c in InChildren(t.m_go, type, includeInactive)) yield return c;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool all)
        {
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                foreach (var g in gameObjects.ToArray())
                {
                    if (g.m_destroyed || !all && !g.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(g)) yield return g;
                    foreach (var c in g.m_comps) if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
                }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                foreach (var kv in assets.OrderBy(k => k.Key.m_id))
                    if (type.IsInstanceOfType(kv.Key) && !kv.Key.m_destroyed) yield return kv.Key;
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o) => pendingDestroy.Add(o);

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && pendingDestroy.Count > 0; guard++)
            {
                var due = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in due) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.m_destroyed);
            gameObjects.RemoveAll(g => g.m_destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all, false);
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        foreach (var mb in g.m_comps.OfType<MonoBehaviour>().ToArray())
                            if (mb.m_awoken && mb.enabled && !mb.m_destroyed) Send(mb, "OnDisable");
                foreach (var g in all)
                    foreach (var c in g.m_comps.ToArray()) KillComponent(c);
                go.m_trs.m_parent?.m_children.Remove(go.m_trs);
                go.m_trs.m_parent = null;
                foreach (var g in all) g.m_destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb && mb.m_awoken && mb.enabled && !mb.m_destroyed && mb.m_go.activeInHierarchy) Send(mb, "OnDisable");
                KillComponent(c);
                c.m_go?.m_comps.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                foreach (var co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
                if (mb.m_awoken) Send(mb, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine continue failure: routine is null"); return null; }
            if (mb.m_destroyed || !mb.m_go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, co.owner); more = false; }
            if (co.done) return;
            if (!more)
            {
                co.Stop();
                foreach (var p in coroutines.ToArray()) if (p.waitKind == 3 && p.child == co && !p.done) Step(p);
                return;
            }
            co.yieldFrame = Time.frameCount;
            co.child = null;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.waitKind = 1; co.until = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: co.waitKind = 2; break;
                case Coroutine c: co.waitKind = 3; co.child = c; break;
                case IEnumerator e: co.child = StartCoroutine(co.owner, e); co.waitKind = co.child == null ? 0 : 3; break;
                // Any other yielded value, null or not, resumes after the next frame's Update;
                // Unity gives some yield instructions, such as WaitForFixedUpdate, their own
                // timing.
                default: co.waitKind = 0; break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_destroyed) { co.Stop(); continue; }
                bool ready = endOfFrame ? co.waitKind == 2 : co.waitKind switch
                {
                    0 => Time.frameCount > co.yieldFrame,
                    1 => Time.time + 1e-5f >= co.until && Time.frameCount > co.yieldFrame,
                    3 => co.child.done,
                    _ => false
                };
                if (ready) Step(co);
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = (GameObject)original;
            var root = CloneTree(src, map);
            foreach (var kv in map.ToArray()) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            root.m_name = src.m_name + "(Clone)";
            var rt = root.m_trs;
            if (src.m_trs.m_parent != null && parent == null) { rt.localPosition = src.m_trs.position; rt.localRotation = src.m_trs.rotation; }
            root.m_activeSelf = false;
            if (parent != null) rt.SetParent(parent, false);
            root.SetActive(src.m_activeSelf);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_name) { m_activeSelf = src.m_activeSelf, m_layer = src.m_layer, m_tag = src.m_tag };
            if (src.m_trs is RectTransform) RectTransform.Replace(go.m_trs);
            map[src] = go;
            map[src.m_trs] = go.m_trs;
            foreach (var c in src.m_comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_go = go;
                go.m_comps.Add(n);
                if (n is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = n;
            }
            foreach (var child in src.m_trs.m_children)
            {
                var cg = CloneTree(child.m_go, map);
                cg.m_trs.m_parent = go.m_trs;
                go.m_trs.m_children.Add(cg.m_trs);
            }
            return go;
        }

        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Copies what Unity would serialize: every field of engine types; public or [SerializeField] fields of the game's types.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool eng = t.Assembly == engine;
                foreach (var f in t.GetFields(Inst))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (!eng && (f.IsInitOnly || !f.IsPublic && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField") || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
                    var v = CloneValue(f.GetValue(src), map, eng);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, bool eng)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                // Delegates that reach here are copied: a call on a cloned object is rebound to
                // its copy, a call on an object outside the cloned tree is kept, a static call is
                // kept, and a call on any other kind of target is dropped; Unity's Instantiate
                // copies no delegates.
                case Delegate d:
                    Delegate r = null;
                    foreach (var part in d.GetInvocationList())
                        if (part.Target is Object o2) r = Delegate.Combine(r, map.TryGetValue(o2, out var m2) ? Delegate.CreateDelegate(d.GetType(), m2, part.Method) : part);
                        else if (part.Target == null) r = Delegate.Combine(r, part);
                    return r;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                if (a.Rank != 1) return eng ? a.Clone() : Skip;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), map, eng); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) { var ce = CloneValue(e, map, eng); if (ce != Skip && !(e is Delegate && ce == null)) nl.Add(ce); }
                return nl;
            }
            bool engType = t.Assembly == engine;
            if (t.Assembly == typeof(object).Assembly)
            {
                if (!eng) return Skip;
                if (!(v is IDictionary dict)) return v;
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = CloneValue(e.Value, map, true);
                return nd;
            }
            if (!engType && !t.IsSerializable) return Skip;
            var n = RuntimeHelpers.GetUninitializedObject(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) n = ctor.Invoke(null);
            // Because of map, a serializable object reached from two fields stays one shared
            // instance in the clone; Unity's serializer, without SerializeReference, gives each
            // field its own copy.
            map[v] = n;
            CopyFields(v, n, map);
            return n;
        }
    }
}
