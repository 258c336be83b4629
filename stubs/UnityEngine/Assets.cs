// Stands in for the Unity engine: WWW over local files, AssetBundle as one JSON prefab file, TextAsset and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Reads a file:// URL or a plain path at once; no network.</summary>
    public class WWW : IDisposable
    {
        byte[] m_Bytes;
        AssetBundle m_Bundle;
        public WWW(string url)
        {
            // The file is read here in the constructor, so bytes, error and assetBundle are ready
            // at once; Unity's WWW fetches in the background and has them only once isDone turns
            // true.
            try
            {
                // An http or https URL only sets error and leaves bytes empty in this stub, where
                // Unity's WWW downloads it.
                if (url.StartsWith("http://") || url.StartsWith("https://")) throw new NotSupportedException("only local files can be read");
                string path = url.StartsWith("file://") ? url.Substring(7) : url;
                m_Bytes = File.ReadAllBytes(File.Exists(path) ? path : Uri.UnescapeDataString(path));
            }
            catch (Exception e) { error = e.Message; m_Bytes = new byte[0]; }
        }
        public string error { get; }
        public byte[] bytes => m_Bytes;
        /// <summary>
        /// The bytes are read as this stub's WAV or JSON prefab format, not as Unity's bundle
        /// format, and the result is null when error is set or the read fails.
        /// </summary>
        public AssetBundle assetBundle => m_Bundle ??= error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null;
        /// <summary>
        /// Dispose does nothing in this stub; Unity's aborts the request and releases it.
        /// </summary>
        public void Dispose() { }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public TextAsset() { }
    }

    /// <summary>One prefab file in the stand-in's JSON prefab format; mainAsset is its template GameObject, outside the scene.</summary>
    public sealed class AssetBundle : Object
    {
        [NonSerialized] Object m_Main;
        public Object mainAsset => m_Main;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                // A RIFF header makes the bundle's main asset an AudioClip here, and any other
                // bytes are parsed as a JSON prefab; Unity's LoadFromMemory takes only data in its
                // own AssetBundle format.
                if (binary.Length > 44 && binary[0] == 'R' && binary[1] == 'I' && binary[2] == 'F' && binary[3] == 'F')
                    return new AssetBundle { m_Main = ReadWav(binary) };
                int bom = binary.Length >= 3 && binary[0] == 0xEF && binary[1] == 0xBB && binary[2] == 0xBF ? 3 : 0;
                using var doc = JsonDocument.Parse(binary.AsMemory(bom), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                var main = Prefab.Build(doc.RootElement);
                return new AssetBundle { m_Main = main, name = main.name };
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle could not be loaded (not a JSON prefab): " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// A sound asset is a plain 16-bit PCM WAV file: its samples become the clip's.
        /// </summary>
        static AudioClip ReadWav(byte[] b)
        {
            int channels = BitConverter.ToInt16(b, 22), frequency = BitConverter.ToInt32(b, 24), p = 12;
            while (p + 8 <= b.Length && !(b[p] == 'd' && b[p + 1] == 'a' && b[p + 2] == 't' && b[p + 3] == 'a')) p += 8 + BitConverter.ToInt32(b, p + 4);
            int count = Math.Min(BitConverter.ToInt32(b, p + 4), b.Length - p - 8) / 2;
            var data = new float[count];
            for (int i = 0; i < count; i++) data[i] = BitConverter.ToInt16(b, p + 8 + i * 2) / 32768f;
            var clip = AudioClip.Create("", count / channels, channels, frequency, false);
            clip.SetData(data, 0);
            return clip;
        }
        /// <summary>
        /// The argument is ignored and only the bundle is marked destroyed, so the object behind
        /// mainAsset is left as it was; Unity with true also destroys every object loaded from the
        /// bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_destroyed = true;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineLoop.FindObjects(typeof(T), true).Cast<T>().ToArray();
        /// <summary>
        /// Does nothing and returns nothing in this stub; Unity's unloads assets that are no longer
        /// referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>
    /// Builds a template GameObject tree from the JSON prefab format: per object "name", "active", optional "tag" and "layer",
    /// "components" (each "type" and "fields") and "children". See Build.
    /// </summary>
    static class Prefab
    {
        static readonly Dictionary<string, Type> types = new();

        /// <summary>A component class by name or full name, across all loaded assemblies.</summary>
        internal static Type FindType(string n)
        {
            if (types.TryGetValue(n, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1))
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.FullName == n && typeof(Component).IsAssignableFrom(x))
                    ?? all.FirstOrDefault(x => x.Name == n && typeof(Component).IsAssignableFrom(x));
                if (t != null) return types[n] = t;
            }
            return null;
        }

        internal static GameObject Build(JsonElement rootJson)
        {
            var root = new GameObject(Str(rootJson, "name") ?? "Prefab") { m_asset = true };
            var made = new List<(GameObject, JsonElement)>();
            Create(root, rootJson, made);
            foreach (var (go, json) in made) SetFields(root, go, json);
            return root;
        }

        static string Str(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static void Create(GameObject go, JsonElement json, List<(GameObject, JsonElement)> made)
        {
            if (json.TryGetProperty("active", out var a)) go.m_activeSelf = a.GetBoolean();
            if (Str(json, "tag") is string tag) go.m_tag = tag;
            if (json.TryGetProperty("layer", out var l)) go.m_layer = l.GetInt32();
            made.Add((go, json));
            if (json.TryGetProperty("components", out var comps))
            {
                var claimed = new HashSet<Component> { go.m_trs };
                foreach (var c in comps.EnumerateArray())
                {
                    string tn = Str(c, "type");
                    var t = FindType(tn);
                    if (t == null) { Debug.LogError("Prefab: unknown component type " + tn); continue; }
                    var existing = go.m_comps.FirstOrDefault(x => x.GetType() == t && !claimed.Contains(x));
                    claimed.Add(existing ?? go.AddComponent(t));
                }
            }
            if (json.TryGetProperty("children", out var children))
                foreach (var cj in children.EnumerateArray())
                {
                    var child = new GameObject(Str(cj, "name") ?? "GameObject");
                    child.m_trs.SetParent(go.m_trs, false);
                    Create(child, cj, made);
                }
        }

        static void SetFields(GameObject root, GameObject go, JsonElement json)
        {
            if (!json.TryGetProperty("components", out var comps)) return;
            var used = new HashSet<Component>();
            foreach (var c in comps.EnumerateArray())
            {
                var tn = Str(c, "type");
                var t = FindType(tn);
                var comp = t == null ? null : go.m_comps.FirstOrDefault(x => t.IsInstanceOfType(x) && !used.Contains(x));
                if (comp == null || !c.TryGetProperty("fields", out var fields)) continue;
                used.Add(comp);
                foreach (var f in fields.EnumerateObject())
                {
                    try { SetMember(root, comp, f.Name, f.Value); }
                    catch (Exception e) { Debug.LogError($"Prefab: {go.name}/{tn}.{f.Name}: {e.Message}"); }
                }
            }
        }

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void SetMember(GameObject root, object target, string name, JsonElement value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                if (t.GetField(name, All | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    var cur = f.GetValue(target);
                    if (!AddListeners(root, cur, value)) f.SetValue(target, Convert(root, value, f.FieldType, cur));
                    return;
                }
                if (t.GetProperty(name, All | BindingFlags.DeclaredOnly) is PropertyInfo p)
                {
                    var cur = p.CanRead ? p.GetValue(target) : null;
                    if (!AddListeners(root, cur, value)) p.SetValue(target, Convert(root, value, p.PropertyType, cur));
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>A UnityEvent given as ["path:Component.Method", ...]: each becomes a listener bound to that component.</summary>
        static bool AddListeners(GameObject root, object ev, JsonElement value)
        {
            var add = ev?.GetType().GetMethods().FirstOrDefault(m => m.Name == "AddListener" && m.GetParameters().Length == 1);
            if (add == null || value.ValueKind != JsonValueKind.Array) return false;
            var dt = add.GetParameters()[0].ParameterType;
            foreach (var call in value.EnumerateArray())
            {
                string s = call.GetString();
                int colon = s.LastIndexOf(':'), dot = s.LastIndexOf('.');
                var go = Find(root, colon < 0 ? "" : s.Substring(0, colon));
                string compName = s.Substring(colon + 1, dot - colon - 1), method = s.Substring(dot + 1);
                var comp = go.m_comps.FirstOrDefault(x => x.GetType().Name == compName || x.GetType().FullName == compName)
                    ?? throw new MissingMemberException("no component " + compName + " on " + go.name);
                var invoke = dt.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
                var mi = comp.GetType().GetMethod(method, All, null, invoke, null) ?? throw new MissingMethodException(compName, method);
                add.Invoke(ev, new object[] { Delegate.CreateDelegate(dt, comp, mi) });
            }
            return true;
        }

        static GameObject Find(GameObject root, string path) =>
            path == "" || path == "." ? root : root.m_trs.Find(path)?.m_go ?? throw new ArgumentException("no object at path " + path);

        static float F(JsonElement a, int i) => i < a.GetArrayLength() ? a[i].GetSingle() : 0;

        static object Convert(GameObject root, JsonElement v, Type type, object current)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                string s = v.GetString();
                int colon = s.LastIndexOf(':');
                var go = Find(root, colon < 0 ? s : s.Substring(0, colon));
                if (colon >= 0) return go.m_comps.FirstOrDefault(x => x.GetType().Name == s.Substring(colon + 1) || x.GetType().FullName == s.Substring(colon + 1));
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                return go.GetComponent(type) ?? throw new ArgumentException($"no {type.Name} on {go.name}");
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), type);
            if (v.ValueKind == JsonValueKind.Array)
            {
                if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
                if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
                if (type == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (type == typeof(Quaternion)) return new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1);
                if (type == typeof(Color32)) return (Color32)new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1);
                if (type == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                var items = v.EnumerateArray().Select(x => Convert(root, x, et, null)).ToArray();
                if (type.IsArray) { var arr = Array.CreateInstance(et, items.Length); Array.Copy(items, arr, items.Length); return arr; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = current ?? Activator.CreateInstance(type, true);
                foreach (var p in v.EnumerateObject()) SetMember(root, o, p.Name, p.Value);
                return o;
            }
            return v.ValueKind == JsonValueKind.String ? v.GetString() : throw new ArgumentException("cannot read " + v.GetRawText() + " as " + type.Name);
        }
    }
}
