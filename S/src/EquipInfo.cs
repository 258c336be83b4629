using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 装备信息
/// </summary>
public class EquipInfo : InfoBase
{
    [SerializeField]
	/// <summary>
	/// 装备名称
	/// </summary>
	public string name;

    /// <summary>
    /// 角色外观列表
    /// </summary>
    List<AppearanceInfo> appearanceList = new List<AppearanceInfo>();

	#region 方法

	#region 渲染
    /// <summary>
    /// 增加一个皮肤,各部位更换充新渲染
    /// </summary>
    /// <param name="type"></param>
    /// <param name="name"></param>
    public void AddAppearance(AppearanceInfo.Type type, string name)
    {
        appearanceList.Add(new AppearanceInfo(type, name));
    }
    #endregion
    #endregion
}
