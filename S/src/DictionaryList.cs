/*
 * Keeps key-value pairs twice: in a dictionary for lookup, and in a list of MapInfo entries that
 * keeps insertion order. Every write goes to both, so keys and list indices stay matched. The
 * object is its own enumerator, so foreach walks the list values through the shared index field.
 * Index-based access, the For callbacks and the removals all go through the list.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DictionaryList<Tkey, TValue> : IEnumerator, IEnumerable, IEnumerator<TValue>, IEnumerable<TValue>
{
    [SerializeField]
    Dictionary<Tkey, TValue> dictionary = new Dictionary<Tkey, TValue>();
    [SerializeField]
    List<MapInfo> list = new List<MapInfo>();
    /// <summary>
    /// -1 means before the first entry; MoveNext increments before reading, so the first call lands
    /// on entry 0.
    /// </summary>
    int index = -1;
    public DictionaryList()
    {
    }

    IEnumerator IEnumerable.GetEnumerator()
    { return this; }

    bool IEnumerator.MoveNext()
    {
        index++;
        var inRange = index < list.Count;
        // Once past the end, the index returns to -1, so the next foreach over the same instance
        // starts again at the first entry without Reset.
        if (index > list.Count - 1)
        {
            index = -1;
        }
        return inRange;
    }

    void IEnumerator.Reset()
    {
        index = -1;
    }

    void IDisposable.Dispose() { index = -1; }

    object IEnumerator.Current { get { return list[index].value; } }
    TValue IEnumerator<TValue>.Current { get { return list[index].value; } }

    public int Count { get { return list.Count; } }

    public TValue this[Tkey key]
    {
        get
        {
            return dictionary[key];
        }
        set
        {
            // An existing key has its list entry updated in place and keeps its position; a new
            // key is appended at the end.
            if (dictionary.ContainsKey(key))
            {
                list.Find(entry => entry.key.Equals(key)).value = value;
            }
            else
            {
                list.Add(new MapInfo(key, value));
            }
            dictionary[key] = value;
        }
    }

    public class MapInfo { public Tkey key; public TValue value; public MapInfo(Tkey key, TValue value) { this.key = key; this.value = value; } }
    public delegate void ForEvent(TValue value, int index);
    public delegate bool ForEventRecall(TValue value, int index);
    /// <summary>
    /// Stops at the first callback that returns false; for example, a callback returning index &lt;
    /// 2 visits entries 0, 1 and 2.
    /// </summary>
    public void For(ForEventRecall forEvent)
    {
        for (int j = 0; j < list.Count; j++)
        {
            if (!forEvent(list[j].value, j))
            {
                break;
            }
        }
    }

    public void For(ForEvent forEvent)
    {
        for (int j = 0; j < list.Count; j++)
        {
            forEvent(list[j].value, j);
        }
    }

    public TValue At(int index)
    {
        return list[index].value;
    }

    public Tkey GetKey(int index)
    {
        return list[index].key;
    }

    public void Add(Tkey key, TValue value)
    {
        // Dictionary.Add throws on a duplicate key before the list is touched, so the two
        // collections stay in step.
        dictionary.Add(key, value);
        list.Add(new MapInfo(key, value));
    }

    public void Remove(Tkey key)
    {
        dictionary.Remove(key);
        // The key must be present: a missing key makes FindIndex give -1, and RemoveAt then throws
        // after the dictionary removal has run.
        var index = list.FindIndex(entry => entry.key.Equals(key));
        list.RemoveAt(index);
    }
    public void RemoveByValue(TValue value)
    {
        // Only the first entry with an equal value is removed, together with its key.
        var index = list.FindIndex(entry => entry.value.Equals(value));
        if (index != -1)
        {
            dictionary.Remove(list[index].key);
            list.RemoveAt(index);
        }
    }
    public void RemoveAt(int index)
    {
        dictionary.Remove(list[index].key);
        list.RemoveAt(index);
    }

    public void Clear()
    {
        dictionary.Clear();
        list.Clear();
    }

    public bool TryGetValue(Tkey key, out TValue value)
    {
        return dictionary.TryGetValue(key, out value);
    }

    public bool ContainsKey(Tkey key)
    {
        return dictionary.ContainsKey(key);
    }

    public bool ContainsValue(TValue value)
    {
        // This is a linear scan over the stored values.
        return dictionary.ContainsValue(value);
    }

    public IEnumerator<TValue> GetEnumerator()
    {
        return this;
    }
}
