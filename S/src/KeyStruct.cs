/*
 * Holds key-binding data: KeyConfigure pairs a KeyCode with a KeyEnum for serialization, KeyState
 * carries per-key timing and press flags, and KeySetting keeps static maps between logical keys
 * and KeyCodes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct KeyConfigure
{

    public KeyCode code;
    public KeyEnum key;

    public KeyConfigure(KeyCode code, KeyEnum key)
    {
        this.key = key;
        this.code = code;
    }
}

public class KeyState
{
    public KeyEnum keyEnum;
    public KeyCode keyCode;

    public float timer;
    public bool down;
    public bool downOnce;
    public bool stay;

    public KeyState(KeyEnum keyEnum, KeyCode keyCode)
    {
        this.keyCode = keyCode;
        this.keyEnum = keyEnum;
        this.timer = 0;
        this.down = false;
    }
}

public static class KeySetting
{
    public static Dictionary<string, KeyEnum> nameEnumDic = new Dictionary<string, KeyEnum>();
    public static Dictionary<KeyEnum, KeyCode> keyDic = new Dictionary<KeyEnum, KeyCode>();
    public static Dictionary<KeyCode, KeyEnum> CTEDic = new Dictionary<KeyCode, KeyEnum>();


    public static void SetKey(KeyEnum key, KeyCode keyCode)
    {
        // Both directions are written so GetKeyCode and CTEDic agree for this pair; the KeyCode's
        // reverse entry is replaced even if another key held it before.
        keyDic[key] = keyCode;
        CTEDic[keyCode] = key;
    }

    public static KeyCode GetKeyCode(KeyEnum key)
    {
        if (keyDic.ContainsKey(key))
        {
            return keyDic[key];
        }
        // KeyCode.None stands for a key with no binding.
        return KeyCode.None;
    }
}
