/*
 * The one byte format of S.Serialize and the registry of loaded resources. WriteForChose writes a
 * value as its declared type: for a class or struct its public instance fields in GetFields order,
 * each field as a slot. A class slot starts with a flag byte (0 null, 1 the declared type, 2 a type
 * name follows), so slots declared object keep their runtime type. Strings and System.Type names
 * are an int32 UTF-8 count (-1 for null) and the bytes; lists, arrays and dictionaries an int32
 * count (-1 for null) and their items; byte[] and List<byte> raw; UnityEngine.Object references
 * the runtime type name and the path they are registered under. Little-endian throughout.
 * ReadForChose reads the same with a cursor. Nothing here keeps state between calls except the
 * registry, which is locked, so messages can be read on socket threads.
 */
namespace S.Serialize
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Text;

	public static class SerializeHelp
	{
		/// <summary>
		/// Where a type name is looked for first: Nomal in the loaded assemblies, FirstResourceQuote
		/// in the hot-loaded ones (AddAssembly).
		/// </summary>
		public enum FindType { Nomal, FirstResourceQuote }

		/// <summary>
		/// One slot: its value (a class is filled in place), its declared type and its holder.
		/// </summary>
		public class FieldObjInfo
		{
			public object obj;
			public Type type;
			public object owner;
			public FieldObjInfo(object obj, Type type, object owner)
			{
				this.obj = obj;
				this.type = type;
				this.owner = owner;
			}
		}

		/// <summary>
		/// .info data of the prefabs, keyed by path, e.g. LocalResources/Prefab/X.prefab.info.
		/// </summary>
		public static Dictionary<string, PrefabResInfo> prefabInfoDic = new Dictionary<string, PrefabResInfo>();
		static readonly Dictionary<string, object> resDic = new Dictionary<string, object>();
		static readonly Dictionary<object, string> resPathDic = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
		static Assembly[] hotAssemblies = new Assembly[0];
		/// <summary>
		/// Unity structs whose state is private, written through these properties.
		/// </summary>
		static readonly Dictionary<Type, string[]> structProperties = new Dictionary<Type, string[]>
		{
			{ typeof(UnityEngine.Rect), new[] { "x", "y", "width", "height" } },
			{ typeof(UnityEngine.Bounds), new[] { "center", "extents" } },
			{ typeof(UnityEngine.Keyframe), new[] { "time", "value", "inTangent", "outTangent" } },
			{ typeof(UnityEngine.LayerMask), new[] { "value" } },
		};

		#region Registry
		/// <summary>
		/// key is "type full name/path", e.g. UnityEngine.Texture2D/LocalResources/Sprite/A.tex.
		/// </summary>
		public static void AddResObjForKey(string key, object obj)
		{
			lock (resDic)
			{
				resDic[key] = obj;
				if (obj != null) resPathDic[obj] = key.Substring(key.IndexOf('/') + 1);
			}
		}
		public static void AddResObj(string path, UnityEngine.Object obj)
		{
			AddResObjForKey(obj.GetType().FullName + "/" + path, obj);
		}
		/// <summary>
		/// The object registered under typeFullName/path, or null.
		/// </summary>
		public static object GetResObject(string path, string typeFullName)
		{
			object obj;
			lock (resDic) resDic.TryGetValue(typeFullName + "/" + path, out obj);
			return obj;
		}
		/// <summary>
		/// The path obj is registered under, without the type; empty when it is not registered.
		/// </summary>
		public static string GetResObjectRelativePath(UnityEngine.Object obj)
		{
			string path = null;
			if ((object)obj != null) lock (resDic) resPathDic.TryGetValue(obj, out path);
			return path ?? string.Empty;
		}
		/// <summary>
		/// The part of path after root ("Res/LocalResources/A.tex", "Res/" gives "LocalResources/A.tex").
		/// </summary>
		public static string GetRelativePath(string path, string root)
		{
			int i = path.IndexOf(root);
			return i < 0 ? path : path.Substring(i + root.Length);
		}
		#endregion

		#region Files and types
		public static void WriteFile(string path, byte[] bytes, FileMode mode)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			using (var fs = new FileStream(path, mode)) fs.Write(bytes, 0, bytes.Length);
		}
		/// <summary>
		/// With FileMode.OpenOrCreate a missing file is created and gives an empty array.
		/// </summary>
		public static byte[] ReadFile(string path, FileMode mode)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			using (var fs = new FileStream(path, mode))
			{
				var bytes = new byte[fs.Length];
				fs.ReadExactly(bytes);
				return bytes;
			}
		}
		public static void AddAssembly(Assembly assembly)
		{
			lock (resDic) hotAssemblies = hotAssemblies.Append(assembly).ToArray();
		}
		static IEnumerable<Assembly> Assemblies(FindType ft)
		{
			var all = AppDomain.CurrentDomain.GetAssemblies();
			return ft == FindType.FirstResourceQuote ? hotAssemblies.Concat(all) : all.Concat(hotAssemblies);
		}
		/// <summary>
		/// The type in the assembly of that simple name (hot-loaded ones first), or null.
		/// </summary>
		public static Type GetAssemblyType(string assemblyName, string typeFullName)
		{
			var assembly = Assemblies(FindType.FirstResourceQuote).FirstOrDefault(a => a.GetName().Name == assemblyName);
			return assembly == null ? null : assembly.GetType(typeFullName);
		}
		/// <summary>
		/// A type by its FullName (nested "+", generic arguments), searched in every loaded assembly.
		/// </summary>
		static Type FindTypeByName(string name, FindType ft)
		{
			return Type.GetType(name, an => Assemblies(ft).FirstOrDefault(a => a.GetName().Name == an.Name),
				(a, n, ic) => a != null ? a.GetType(n) : Assemblies(ft).Select(x => x.GetType(n)).FirstOrDefault(x => x != null), false);
		}
		public static bool HasRootType(Type type, Type root)
		{
			return root.IsAssignableFrom(type);
		}
		/// <summary>
		/// An instance of the closed generic type, e.g. (typeof(List&lt;&gt;), typeof(Sprite)).
		/// </summary>
		public static object CreateGeneric(Type genericType, params Type[] args)
		{
			return Activator.CreateInstance(genericType.MakeGenericType(args));
		}
		/// <summary>
		/// A new instance, or null for abstract types, interfaces and UnityEngine.Object types.
		/// </summary>
		public static object CreateInstanceObject(Type type)
		{
			return type.IsAbstract || type.IsInterface || HasRootType(type, typeof(UnityEngine.Object)) ? null : New(type);
		}
		/// <summary>
		/// Through a parameterless constructor of any visibility, else without running one.
		/// </summary>
		static object New(Type type)
		{
			return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}
		#endregion

		#region Format
		/// <summary>
		/// The bytes of obj as its runtime type, the same as SerializeBase.GetBytes.
		/// </summary>
		public static byte[] GetBytes(object obj)
		{
			var bytes = new List<byte>();
			WriteForChose(ref bytes, new FieldObjInfo(obj, obj.GetType(), obj), FindType.Nomal);
			return bytes.ToArray();
		}
		/// <summary>
		/// A new T read from data; empty data gives T with its defaults.
		/// </summary>
		public static T ReadObjectData<T>(byte[] data, FindType ft)
		{
			if (data == null || data.Length == 0) return (T)New(typeof(T));
			return (T)Read(new BinaryReader(new MemoryStream(data)), typeof(T), null, false, ft);
		}
		public static void WriteForChose(ref List<byte> bytes, FieldObjInfo fi, FindType ft)
		{
			var ms = new MemoryStream();
			Write(new BinaryWriter(ms), fi.type, fi.obj, false);
			bytes.AddRange(ms.ToArray());
		}
		/// <summary>
		/// Fills fi.obj from the front of bytes, which keeps the unread rest.
		/// </summary>
		public static void ReadForChose(ref List<byte> bytes, FieldObjInfo fi, FindType ft)
		{
			var ms = new MemoryStream(bytes.ToArray());
			fi.obj = Read(new BinaryReader(ms), fi.type, fi.obj, false, ft);
			bytes.RemoveRange(0, (int)ms.Position);
		}
		static bool IsGeneric(Type t, Type def)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == def;
		}
		static bool IsList(Type t)
		{
			return t.IsArray || IsGeneric(t, typeof(List<>));
		}
		/// <summary>
		/// Slots of these types start with the null/type flag.
		/// </summary>
		static bool IsFlagged(Type t)
		{
			return !t.IsValueType && t != typeof(string) && !HasRootType(t, typeof(Type)) && !HasRootType(t, typeof(UnityEngine.Object))
				&& !IsList(t) && !IsGeneric(t, typeof(Dictionary<,>));
		}
		static MemberInfo[] Members(Type t)
		{
			string[] names;
			if (structProperties.TryGetValue(t, out names)) return names.Select(n => (MemberInfo)t.GetProperty(n)).ToArray();
			return t.GetFields(BindingFlags.Public | BindingFlags.Instance);
		}
		static Type MemberType(MemberInfo m)
		{
			return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
		}
		static void WriteString(BinaryWriter w, string s)
		{
			if (s == null)
			{
				w.Write(-1);
				return;
			}
			var bytes = Encoding.UTF8.GetBytes(s);
			w.Write(bytes.Length);
			w.Write(bytes);
		}
		static string ReadString(BinaryReader r)
		{
			int n = r.ReadInt32();
			return n < 0 ? null : Encoding.UTF8.GetString(ReadBytes(r, n));
		}
		static byte[] ReadBytes(BinaryReader r, int n)
		{
			var bytes = r.ReadBytes(n);
			if (bytes.Length < n) throw new EndOfStreamException();
			return bytes;
		}

		static void Write(BinaryWriter w, Type t, object v, bool slot)
		{
			if (slot && IsFlagged(t))
			{
				w.Write((byte)(v == null ? 0 : v.GetType() == t ? 1 : 2));
				if (v == null) return;
				if (v.GetType() != t) WriteString(w, (t = v.GetType()).FullName);
			}
			if (t.IsEnum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(t));
			switch (v)
			{
				case bool x: w.Write(x); return;
				case byte x: w.Write(x); return;
				case sbyte x: w.Write(x); return;
				case short x: w.Write(x); return;
				case ushort x: w.Write(x); return;
				case char x: w.Write((ushort)x); return;
				case int x: w.Write(x); return;
				case uint x: w.Write(x); return;
				case long x: w.Write(x); return;
				case ulong x: w.Write(x); return;
				case float x: w.Write(x); return;
				case double x: w.Write(x); return;
				case decimal x: w.Write(x); return;
				case DateTime x: w.Write(x.ToBinary()); return;
			}
			if (t == typeof(string)) WriteString(w, (string)v);
			else if (HasRootType(t, typeof(Type))) WriteString(w, v == null ? null : ((Type)v).FullName);
			else if (HasRootType(t, typeof(UnityEngine.Object)))
			{
				string path = GetResObjectRelativePath(v as UnityEngine.Object);
				WriteString(w, path == string.Empty ? null : v.GetType().FullName);
				if (path != string.Empty) WriteString(w, path);
			}
			else if (t == typeof(byte[]) || t == typeof(List<byte>))
			{
				var bytes = v as byte[] ?? ((List<byte>)v)?.ToArray();
				w.Write(bytes == null ? -1 : bytes.Length);
				if (bytes != null) w.Write(bytes);
			}
			else if (IsList(t))
			{
				var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)v;
				w.Write(list == null ? -1 : list.Count);
				if (list != null) foreach (var x in list) Write(w, e, x, true);
			}
			else if (IsGeneric(t, typeof(Dictionary<,>)))
			{
				var a = t.GetGenericArguments();
				var dic = (IDictionary)v;
				w.Write(dic == null ? -1 : dic.Count);
				if (dic != null) foreach (DictionaryEntry x in dic)
				{
					Write(w, a[0], x.Key, true);
					Write(w, a[1], x.Value, true);
				}
			}
			else foreach (var m in Members(t)) Write(w, MemberType(m), m is FieldInfo f ? f.GetValue(v) : ((PropertyInfo)m).GetValue(v), true);
		}

		/// <summary>
		/// Reads one value of type t; target, when given, is the object filled in place.
		/// </summary>
		static object Read(BinaryReader r, Type t, object target, bool slot, FindType ft)
		{
			if (slot && IsFlagged(t))
			{
				int flag = r.ReadByte();
				if (flag == 0) return null;
				if (flag == 2)
				{
					string name = ReadString(r);
					t = FindTypeByName(name, ft);
					if (t == null) throw new TypeLoadException("SerializeHelp: type not found: " + name);
				}
			}
			var code = Type.GetTypeCode(t);
			object v = code switch
			{
				TypeCode.Boolean => r.ReadBoolean(),
				TypeCode.Byte => r.ReadByte(),
				TypeCode.SByte => r.ReadSByte(),
				TypeCode.Int16 => r.ReadInt16(),
				TypeCode.UInt16 => r.ReadUInt16(),
				TypeCode.Char => (char)r.ReadUInt16(),
				TypeCode.Int32 => r.ReadInt32(),
				TypeCode.UInt32 => r.ReadUInt32(),
				TypeCode.Int64 => r.ReadInt64(),
				TypeCode.UInt64 => r.ReadUInt64(),
				TypeCode.Single => r.ReadSingle(),
				TypeCode.Double => r.ReadDouble(),
				TypeCode.Decimal => r.ReadDecimal(),
				TypeCode.DateTime => DateTime.FromBinary(r.ReadInt64()),
				TypeCode.String => ReadString(r),
				_ => null,
			};
			if (code != TypeCode.Object) return t.IsEnum ? Enum.ToObject(t, v) : v;
			if (HasRootType(t, typeof(Type)))
			{
				string name = ReadString(r);
				return name == null ? null : FindTypeByName(name, ft);
			}
			if (HasRootType(t, typeof(UnityEngine.Object)))
			{
				string typeName = ReadString(r);
				v = typeName == null ? null : GetResObject(ReadString(r), typeName);
				return t.IsInstanceOfType(v) ? v : null;
			}
			if (t == typeof(byte[]) || t == typeof(List<byte>))
			{
				int n = r.ReadInt32();
				if (n < 0) return null;
				var bytes = ReadBytes(r, n);
				return t == typeof(byte[]) ? bytes : new List<byte>(bytes);
			}
			if (IsList(t))
			{
				int n = r.ReadInt32();
				if (n < 0) return null;
				var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = t.IsArray ? Array.CreateInstance(e, n) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++)
				{
					var x = Read(r, e, null, true, ft);
					if (t.IsArray) list[i] = x;
					else list.Add(x);
				}
				return list;
			}
			if (IsGeneric(t, typeof(Dictionary<,>)))
			{
				int n = r.ReadInt32();
				if (n < 0) return null;
				var a = t.GetGenericArguments();
				var dic = (IDictionary)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++)
				{
					var key = Read(r, a[0], null, true, ft);
					dic[key] = Read(r, a[1], null, true, ft);
				}
				return dic;
			}
			v = target ?? New(t);
			foreach (var m in Members(t))
			{
				var x = Read(r, MemberType(m), null, true, ft);
				if (m is FieldInfo f) f.SetValue(v, x);
				else ((PropertyInfo)m).SetValue(v, x);
			}
			return v;
		}
		#endregion
	}
}
