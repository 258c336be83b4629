using UnityEngine;

/// <summary>
/// 局域网房间广播,本版本不发送广播,只记录房间状态
/// </summary>
public class BroadcastFind : MonoBehaviour
{
    public static BroadcastFind instance;
    /// <summary>
    /// 是否已创建房间
    /// </summary>
    public static bool hasCreateRoom;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 关闭房间广播
    /// </summary>
    public void ToClose()
    {
        instance = null;
        Destroy(this);
    }
}
