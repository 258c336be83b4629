/*
 * Stores a Unity asset as its full type name and a relative path from SerializeHelp; ReadValue
 * loads it back cast to T.
 */
using UnityEngine;

namespace S.Serialize
{
	public class SerializeResObjectInfo : SerializeBase
	{
		public string path;
		public string typeName;

		public SerializeResObjectInfo()
		{

		}
		public SerializeResObjectInfo(Object obj)
		{
			// A null object leaves both fields null.
			if (obj == null) return;
			this.typeName = obj.GetType().FullName;
			this.path = SerializeHelp.GetResObjectRelativePath(obj);
		}
		public T ReadValue<T>() where T : UnityEngine.Object
		{
			return SerializeHelp.GetResObject(path, typeName) as T;
		}
	}
}
