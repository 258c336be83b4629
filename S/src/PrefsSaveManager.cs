/*
 * Keeps a named key-value store in memory, loaded from Save/<name>.save under
 * Game.persistentDataPath when constructed and written back only when Save is called; the byte
 * conversion comes from SerializeBase's GetBytes and GetValue.
 */
using System.Collections.Generic;
using UnityEngine;
using S.Serialize;
using System.IO;

/// <summary>
/// 专用于本地保存的管理器
/// </summary>
public class PrefsSaveManager : SerializeBase
{
    public string name;
    public Dictionary<string, object> dic = new Dictionary<string, object>();

    public PrefsSaveManager(string name)
    {
        this.name = name;
        Open();
    }

    public void Set(string key, object value)
    {
        this.dic[key] = value;
    }

    public object Get(string key, bool check = false)
    {
        object value = null;
        if (dic.TryGetValue(key, out value) == false && check)
        {
            Debug.Log(name + "_PrefsMananger 错误提示 : 未找到匹配的键 [ " + key + " ]");
        }
        return value;
    }

    public T Get<T>(string key)
    {
        object value = Get(key);
        // Only an exact runtime type match is returned; a stored int asked for as long, or a
        // subclass instance, yields default(T) and a log line.
        if (value != null && (value.GetType() == typeof(T)))
        {
            return (T)value;
        }
        else
        {
            if (value != null)
            {
                Debug.Log(name + "_PrefsMananger 错误提示 : 类型不符 [ " + value.GetType() + " != " + typeof(T) + " ]");
            }
            return default(T);
        }
    }

    public void Save()
    {
        Game.CheckCopyPath("Save/" + name + ".save");
        var path = Game.persistentDataPath + "/Save/" + name + ".save";
        // FileMode.Create replaces the whole file with the current dictionary.
        SerializeHelp.WriteFile(path, GetBytes(), FileMode.Create);
    }

    public void Open()
    {
        Game.CheckCopyPath("Save/" + name + ".save");
        var path = Game.persistentDataPath + "/Save/" + name + ".save";
        var inBytes = SerializeHelp.ReadFile(path, FileMode.OpenOrCreate);
        GetValue(inBytes);
    }
}
