/// <summary>
/// 通用事件
/// </summary>
public delegate void GeneralEvent(EventInfo eventInfo);

/// <summary>
/// 混合事件（带返回值）
/// </summary>
public delegate object MixedEvent(EventInfo eventInfo);
