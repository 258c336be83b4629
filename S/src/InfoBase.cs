using UnityEngine;
using System.Reflection;

/// <summary>
/// 所有信息基类
/// </summary>
public class InfoBase
{
    /// <summary>
    /// 复制数据
    /// </summary>
    /// <param name="info"></param>
    protected void Clone(InfoBase info)
    {
        var fs = this.GetType().GetFields();
        
        foreach (var fInfo in fs)
        {
           fInfo.SetValue(this, fInfo.GetValue(info));
        }
    }
}
