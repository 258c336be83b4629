/*
 * Keeps the pressed state of each bound key for one player and answers queries about it. Bindings
 * from a config list become KeyState entries in keyList. Update polls Unity input for the local
 * player (or while no game is running) and either writes that state directly in standalone mode or
 * sends it through ClientInvokeNetMethod to the static NetEvent handlers. Those handlers find the
 * controller by playerID in GameManager.instance.playerControlerList and the key by its index in
 * keyList, so keyList order has to match on both ends. The query methods read these flags and
 * report false for any key in lockKeyList.
 */
using System.Collections.Generic;
using UnityEngine;
using KeyConfigList = System.Collections.Generic.List<KeyConfigure>;
using KeyInfo = KeyConfigPanelCtl.KeyInfo;
using KeyList = System.Collections.Generic.List<KeyConfigPanelCtl.KeyInfo>;

public class PlayerControler : NetWorkBehavior
{
    public CharaCtl charaCtl;                                   //角色控制器
    /// <summary>
    /// One KeyState per configured binding, in config order; a key's position in this list is the
    /// index the net events send.
    /// </summary>
    private List<KeyState> keyList = new List<KeyState>();      //控制器按键组
    public KeyConfigList configList = new KeyConfigList();      //配置按键组
    /// <summary>
    /// A key listed here makes KeyDown, KeyDownOnce, Key and KeyUp return false for it.
    /// </summary>
    private List<KeyEnum> lockKeyList = new List<KeyEnum>();    //锁定按键组

    public int playerID { get; set; }                           //玩家ID

    /// <summary>
    /// Seconds after a press before the short-lived down flag is cleared; the timer is also set
    /// back to this value on every reset.
    /// </summary>
    private static readonly float resetTime = 0.5f;             // 重置时间


    /// <summary>
    /// 创建控制器
    /// </summary>
    /// <param name="configList">配置按键组</param>
    /// <param name="playerID">玩家ID</param>
    /// <returns>控制器</returns>
    public static PlayerControler Create(KeyConfigList configList, int playerID)
    {
        // The component goes onto the GameManager's own GameObject, so every controller made here
        // shares that object; bindings are applied before playerID is set, and Update only reads
        // playerID on later frames.
        PlayerControler playerControler = GameManager.instance.gameObject.AddComponent<PlayerControler>();
        playerControler.ApplyKeyConfig(configList);
        playerControler.playerID = playerID;
        return playerControler;
    }


    /// <summary>
    /// 清空控制器按键状态
    /// </summary>
    public void ClearKeyState()
    {

    }

    #region  KeyConfig

    /// <summary>
    ///  重置按键配置(KeyConfigPanelCtl.KeyInfo)
    /// </summary>
    /// <param name="keyConList">按键配置表</param>
    public void ApplyKeyConfig(List<KeyInfo> keyConList)
    {
        // keyList is rebuilt from scratch, but configList is only appended to, so calling this
        // twice keeps the earlier entries in configList.
        keyList.Clear();
        foreach (var item in keyConList)
        {
            KeyEnum key = KeySetting.nameEnumDic[item.keyName];
            // The stored int is cast straight to Unity's KeyCode enum.
            KeyCode code = (KeyCode)(item.keyCode);
            configList.Add(new KeyConfigure(code, key));
            keyList.Add(new KeyState(key, code));
        }
    }

    /// <summary>
    /// 添加按键锁，锁住后将不能使用按键
    /// </summary>
    /// <param name="key"></param>
    public void AddLockKey(KeyEnum key)
    {
        // The Contains check keeps each key in the list at most once, so one UnLockKey call, which
        // removes a single occurrence, fully unlocks it.
        if (!lockKeyList.Contains(key))
        {
            lockKeyList.Add(key);
        }
    }

    /// <summary>
    /// 解锁
    /// </summary>
    /// <param name="key"></param>
    public void UnLockKey(KeyEnum key)
    {
        lockKeyList.Remove(key);
    }

    /// <summary>
    /// 清空锁住按键组
    /// </summary>
    public void ClearLockKey()
    {
        lockKeyList.Clear();
    }

    public string GetKeyName(KeyEnum keyEnum)
    {
        // Find takes the first KeyState with this enum, so if a key is bound twice only the first
        // binding is named; an unbound key yields an empty string.
        var key = keyList.Find(keyState => keyState.keyEnum == keyEnum);
        if (key != null)
            return key.keyCode.ToString();
        return string.Empty;
    }

    #endregion

    #region Input.GetKey 

    /// <summary>
    /// 重置按键配置(KeyConfigure)
    /// </summary>
    /// <param name="keyConList">按键配置表</param>
    public void ApplyKeyConfig(List<KeyConfigure> keyConList)
    {

        keyList.Clear();
        // This overload keeps the caller's list object itself as configList, unlike the KeyInfo
        // overload, which builds new KeyConfigure entries.
        configList = keyConList;
        foreach (var item in keyConList)
        {
            keyList.Add(new KeyState(item.key, item.code));
        }
    }

    /// <summary>
    /// 按住按键时(持续触发整个按住的时间)
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool KeyDown(KeyEnum key)
    {
        if (lockKeyList.Contains(key))
        {
            return false;
        }
        // down is true from the press until resetTime has run out or the key is released,
        // whichever comes first.
        KeyState state = keyList.Find(keyState => keyState.keyEnum == key);
        if (state != null)
        {
            return state.down;
        }

        return false;
    }
    /// <summary>
    /// 只要另一个按键不为false 则返回true
    /// </summary>
    public bool ChoseKeyDownOnce()
    {
        // The || operators short-circuit, so evaluation stops at the first key (in order Shield,
        // AttackA, AttackB, AttackC) that reports a press; the downOnce flags of the later keys
        // stay set for a later call.
        return KeyDownOnce(KeyEnum.Shield) || KeyDownOnce(KeyEnum.AttackA) || KeyDownOnce(KeyEnum.AttackB) || KeyDownOnce(KeyEnum.AttackC);
    }
    /// <summary>
    /// 按下一帧（KeyDown:false 后也不会变回来.只触发一次为 true）
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool KeyDownOnce(KeyEnum key)
    {
        if (lockKeyList.Contains(key))
        {
            return false;
        }
        int index = keyList.FindIndex(keyState => keyState.keyEnum == key);
        if (index != -1)
        {
            var k = keyList[index];
            // Reading also clears downOnce on the shared KeyState, so after one press only the
            // first call returns true.
            bool ret = k.downOnce;
            if (ret)
            {
                k.downOnce = false;
            }
            return ret;
        }
        return false;
    }

    /// <summary>
    /// 按住按键时
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool Key(KeyEnum key)
    {
        if (lockKeyList.Contains(key))
        {
            return false;
        }
        KeyState state = keyList.Find(keyState => keyState.keyEnum == key);
        if (state != null)
        {
            // stay lasts from the press until the release, with no timeout.
            return state.stay;
        }

        return false;
    }

    /// <summary>
    /// 按键抬起一帧为 true
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool KeyUp(KeyEnum key)
    {
        if (lockKeyList.Contains(key))
        {
            return false;
        }
        KeyState state = keyList.Find(keyState => keyState.keyEnum == key);
        if (state != null)
        {
            // This reads Unity's input for the bound KeyCode instead of the KeyState flags, so the
            // net events have no effect on it.
            return Input.GetKeyUp(state.keyCode);
        }
        return false;
    }

    #endregion


    private static PlayerControler GetNetPlayerControler(int playerID)
    {
        // playerID doubles as an index into playerControlerList; an ID out of range gives null,
        // and callers then do nothing.
        var list = GameManager.instance.playerControlerList;
        if (playerID < 0 || playerID >= list.Count)
        {
            return null;
        }
        return list[playerID];
    }

    private static KeyState GetNetKeyState(ArgsInfo info)
    {
        // Argument 0 is the player ID and argument 1 the key index, the same order in which Update
        // passes them to ClientInvokeNetMethod.
        var playerControler = GetNetPlayerControler(info.Get<int>(0));
        if (playerControler == null)
        {
            return null;
        }
        int index = info.Get<int>(1);
        if (index < 0 || index >= playerControler.keyList.Count)
        {
            return null;
        }
        return playerControler.keyList[index];
    }

    [NetEvent]
    private static void NetKeyDownEvent(ArgsInfo info)
    {
        var key = GetNetKeyState(info);
        if (key == null) return;
        key.stay = true;
        key.down = true;
        key.downOnce = true;
        key.timer = resetTime;
    }

    [NetEvent]
    private static void NetKeyDownFalse(ArgsInfo info)
    {
        var key = GetNetKeyState(info);
        if (key == null) return;
        // Only the short-lived down state ends here; stay is kept until the key-up event.
        key.down = false;
        key.timer = resetTime;
        key.downOnce = false;
    }

    [NetEvent]
    private static void NetKeyUpEvent(ArgsInfo info)
    {
        var key = GetNetKeyState(info);
        if (key == null) return;
        key.stay = false;
        key.down = false;
        key.downOnce = false;
    }

    private void Update()
    {
        // Input is polled only for the local player, for ID -1, or whenever the game is not in
        // StartGame; every other controller gets its state only through the net events.
        if (playerID == GameManager.myPlayerID || playerID == -1 || GameManager.gameState != GameManager.GameState.StartGame)
        {
            // Outside StartGame or in standalone mode the flags are written directly; otherwise
            // each change is sent as a net call and the flags change only when its handler runs.
            bool standalone = GameManager.gameState != GameManager.GameState.StartGame || isStandaloneMode;
            for (int i = 0; i < keyList.Count; i++)
            {
                var item = keyList[i];
                if (Input.GetKeyDown(item.keyCode))
                {
                    if (standalone)
                    {
                        item.stay = true;
                        item.down = true;
                        item.downOnce = true;
                        item.timer = resetTime;
                    }
                    else
                    {
                        ClientInvokeNetMethod(NetKeyDownEvent, playerID, i);
                    }
                }
                else if (item.stay && Input.GetKeyUp(item.keyCode))
                {
                    if (standalone)
                    {
                        item.stay = false;
                        item.down = false;
                        item.downOnce = false;
                    }
                    else
                    {
                        ClientInvokeNetMethod(NetKeyUpEvent, playerID, i);
                    }
                }
                if (item.down)
                {
                    // Example: a press sets timer to 0.5, which falls by the frame time while down
                    // holds; at 60 fps it reaches 0 after about 30 frames, and down is then
                    // cleared.
                    if (item.timer <= 0)
                    {
                        if (standalone)
                        {
                            item.down = false;
                            item.timer = resetTime;
                            item.downOnce = false;
                        }
                        else
                        {
                            ClientInvokeNetMethod(NetKeyDownFalse, playerID, i);
                        }
                    }

                    // The decrement runs after the check, including in the frame that just reset
                    // the timer.
                    item.timer -= Game.RealDeltaTime(false);
                }
            }
        }
    }

    [NetEvent]
    private static void NetKeyReset(ArgsInfo info)
    {
        int playerID = info.Get<int>(0);
        var playerControler = GetNetPlayerControler(playerID);
        if (playerControler == null) return;
        // Clears every key of the addressed player, the networked form of Reset.
        for (int i = 0; i < playerControler.keyList.Count; i++)
        {
            var item = playerControler.keyList[i];
            item.stay = false;
            item.down = false;
            item.downOnce = false;
            item.timer = resetTime;
        }
    }
    /// <summary>
    /// 重置
    /// </summary>
    internal void Reset()
    {
        // Uses the same standalone rule as Update: a local clear outside StartGame or in
        // standalone mode, otherwise a NetKeyReset call for this playerID.
        bool standalone = GameManager.gameState != GameManager.GameState.StartGame || isStandaloneMode;
        if (standalone)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                var item = keyList[i];
                item.stay = false;
                item.down = false;
                item.downOnce = false;
                item.timer = resetTime;
            }
        }
        else
        {
            ClientInvokeNetMethod(NetKeyReset, playerID);
        }
    }
}
