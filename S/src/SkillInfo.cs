using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能信息
/// </summary>
public class SkillInfo
{
    #region 变量
    /// <summary>
    /// 技能使用蓝量，注：提示用
    /// </summary>
    public float sp = 0;

    /// <summary>
    /// 技能全局事件
    /// </summary>
    public static EventManager eventManager = new EventManager();
    #endregion

    #region 变量
    /// <summary>
    /// 技能名称
    /// </summary>
    public string name = string.Empty;

    /// <summary>
    /// 技能标识
    /// </summary>
    public string tag = string.Empty;

    /// <summary>
    /// 绑定角色
    /// </summary>
    protected CharaCtl bindChara;

    /// <summary>
    /// 构建参数
    /// </summary>
    protected System.Object[] objs;

    /// <summary>
    /// 是否在战斗技能列表
    /// </summary>
    public bool battleUse = true;

    /// <summary>
    /// 是否在套装列表
    /// </summary>
    public bool mapUse = true;
    #endregion

    #region 属性
    /// <summary>
    /// 战场面板
    /// </summary>
    protected static BattlePanelCtl battlePanel
    {
        get { return BattlePanelCtl.lastBattlePanel; }
    }
        
    /// <summary>
    /// 是否可以使用
    /// </summary>
    public bool canUse
    { 
        get
        { 
            return bindChara.info.sp >= sp;
        }
    }
    #endregion

    #region 方法
    /// <summary>
    /// 构建函数
    /// </summary>
    /// <param name="bindChara">绑定角色</param>
    public SkillInfo(CharaCtl bindChara, params System.Object[] objs)
    {
        this.bindChara = bindChara;
        this.objs = objs;
    }

    /// <summary>
    /// 战斗技能激活
    /// </summary>
    public void ToUseForBattle()
    {
        OnActiveForBattle(OnScreenTriggerCharas());
    }

    /// <summary>
    /// 地图技能激活
    /// </summary>
    public void ToUseForMap()
    {
        OnActiveForMap();
    }

    /// <summary>
    /// 战斗技能激活,子类重写
    /// </summary>
    protected virtual void OnActiveForBattle(List<CharaCtl> screenCharaList)
    {
    }

    /// <summary>
    /// 地图技能激活,子类重写
    /// </summary>
    protected virtual void OnActiveForMap()
    {
    }

    /// <summary>
    /// 技能面板选择敌军角色,子类重写
    /// 注：提示敌人
    /// </summary>
    /// <returns></returns>
    protected virtual List<CharaCtl> OnScreenTriggerCharas()
    {
        List<CharaCtl> charaList = new List<CharaCtl>();

        charaList.Add(ChoseAutoEnemyCharas());
   
        return charaList;
    }

    /// <summary>
    /// 自动选择单个 敌军目标
    /// 选择最近的敌人 这里主要是 技能使用按钮提示使用的
    /// </summary>
    /// <returns></returns>
    protected CharaCtl ChoseAutoEnemyCharas()
    {
        TeamManagerCtl enemyTeam = battlePanel.GetEnemyTeam(bindChara.teamManagerCtl);

        return enemyTeam.GetClosestAimChara(bindChara.transform.position);
    }

    /// <summary>
    /// 选择全部敌军 目标
    /// </summary>
    /// <returns></returns>
    protected List<CharaCtl> ChoseAllEnemyCharas()
    {
        TeamManagerCtl enemyTeam = battlePanel.GetEnemyTeam(bindChara.teamManagerCtl);

        return enemyTeam.GetAllCharas();
    }

    /// <summary>
    /// 选择全部队友 目标
    /// </summary>
    /// <returns></returns>
    protected List<CharaCtl> ChoseAllTeammate()
    {
        return bindChara.teamManagerCtl.GetAllCharas();
    }

    /// <summary>
    /// 技能结束
    /// </summary>
    protected void OnSkillEnd()
    {
        bindChara.SkillEnd();
    }
    #endregion

    #region 属性
    /// <summary>
    /// 技能描述
    /// </summary>
    public virtual string explain { get { return string.Empty; } }
    #endregion
}
