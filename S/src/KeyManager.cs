/*
 * Records one state per logical key in a dictionary and answers lookups on it; a key never set, or
 * set before ClearAllKeyState, reads as KeyState.None from GetKey and fails every CheckKey.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyManager
{
    private Dictionary<KeyEnum, KeyState> keyDic = new Dictionary<KeyEnum, KeyState>();
    private List<KeyState> keyList = new List<KeyState>();

    public KeyManager()
    {

    }

    public void SetKey(KeyEnum key, KeyState state)
    {
        // Overwrites any earlier state for the key, so only the latest call counts.
        keyDic[key] = state;
    }

    public KeyState GetKey(KeyEnum key)
    {
        if (keyDic.ContainsKey(key))
        {
            return keyDic[key];
        }

        return KeyState.None;
    }

    public bool CheckKey(KeyEnum key, KeyState state)
    {
        if (keyDic.ContainsKey(key))
        {
            return (keyDic[key] == state);
        }
        return false;
    }

    /// <summary>
    /// 清除所有按键状态
    /// </summary>
    public void ClearAllKeyState()
    {
        keyDic.Clear();
    }

    public enum KeyState
    {
        None = 0,
        Down = 1,
        Up = 2,
        Stay = 3,
    }
}
