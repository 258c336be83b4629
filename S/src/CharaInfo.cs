using UnityEngine;

/// <summary>
/// 角色基本信息
/// </summary>
[System.Serializable]
public class CharaInfo : InfoBase
{
	/// <summary>
	/// 攻击速度修正值
	/// </summary>
	private static readonly float atkSpeedCorrect = 0.35f;

	/// <summary>
	/// 攻击速度倍率修正值
	/// </summary>
	private static readonly float atkSpeedRateCorrect = 1.15f;

    /// <summary>
    /// 角色价格
    /// </summary>
    public int gold = 0;

	/// <summary>
	/// 角色小队
	/// </summary>
	public int team;

	#region 角色信息
	/// <summary>
	/// 角色名称
	/// </summary>
	public string name;

	/// <summary>
	/// 角色昵称
	/// </summary>
	public string nickname;
	#endregion

	#region 基本属性
	private float _hp = 100;

	/// <summary>
	/// 是否是飞行系角色,不受重力影响
	/// </summary>
	public bool fly = false;

	/// <summary>
	/// 攻击力
	/// </summary>
	public float atk = 0;
	
	/// <summary>
	/// 暴击率
	/// </summary>
	public float critRate = 0;
	
	/// <summary>
	/// 防御
	/// </summary>
	private float _def = 0;
	
	/// <summary>
	/// 防御比例,依据(_def)公式计算的结果0~1
	/// </summary>
	public float defRate = 0;

	/// <summary>
	/// 攻击速度属性
	/// </summary>
	public float atkSpeedAdd = 0;
	
	/// <summary>
	/// 受击伤害减免属性
	/// </summary>
	public float hitDamageRateAdd = 0;

	/// <summary>
	/// 角色等级
	/// </summary>
	public int lv = 0;
	#endregion

	public EventManager hpChangeEventManager = new EventManager();
	public EventManager spChangeEventManager = new EventManager();

    #region 影响属性
    /// <summary>
    /// 血量
    /// </summary>
    public float hp
    {
		get
		{
			return _hp;
		}
		set		
		{
            if (_hp != value)
            {
                float offset = value - _hp;

                if (value > maxHp)
                {
                    value = maxHp;
                }

                //服务器和单机下使用
                if (GameManager.isServer || GameManager.isStandaloneMode)
                {
                    _hp = value;
                }

                hpChangeEventManager.EventInvoke(offset, value);
            }
		}
    }

    /// <summary>
    /// 血量
    /// </summary>
    public float maxHp = 100;

    /// <summary>
    /// 魔法
    /// </summary>
    public float _sp = 100;

    /// <summary>
    /// 魔法
    /// </summary>
    public float sp
    {
		get
		{
			return _sp;
		}
		set
		{
            if (_sp != value)
            {
                spChangeEventManager.EventInvoke(value - _sp);
            }

			_sp = value;

			if (_sp > maxSp)
			{
				_sp = maxSp;
			}
		}
    }

    /// <summary>
    /// 最大魔法
    /// </summary>
    public float maxSp = 100;

    /// <summary>
    /// 每秒回复魔法比率
    /// </summary>
    public float spRevSpeed = 1;

    /// <summary>
    /// 攻击倍率
    /// </summary>
    public float atkRate = 1;

    /// <summary>
    /// 暴击伤害倍率
    /// </summary>
    public float critDamageRate = 1.5f;

    /// <summary>
    /// 控制倍率
    /// </summary>
    public float ctlRate = 1;

    /// <summary>
    /// 摩擦力,表面光滑度
    /// </summary>
    public float fRate = 1;

    /// <summary>
    /// 防御力
    /// </summary>
    public float def
    {
		get
		{
			return _def;
		}
		set		
		{
			_def = value;
			defRate = GameHelp.ValueLimitFurmula(_def, 0.5f, 100f, 1) * 0.01f;
		}
    }

    /// <summary>
    /// 盾
    /// </summary>
    public float shield = 100;

    /// <summary>
    /// 是否还有盾比率
    /// </summary>
    public float shieldRate
    {
		get
		{
			return shield / maxShield;
		}
    }

    /// <summary>
    /// 盾
    /// </summary>
    public float maxShield = 100;

    /// <summary>
    /// 盾回复速度
    /// </summary>
    public float shieldRevSpeed = 10;

    /// <summary>
    /// 回复倍率
    /// </summary>
    public float recoveryRate = 1;

    /// <summary>
    /// 基础攻击速度
    /// </summary>
    public float baseAtkSpeed = 1;

    /// <summary>
    /// 攻击速度,通过计算公式,获取最终值,计算依据为,atkSpeedAdd属性
    /// </summary>
    public float atkSpeed
    {
		get
		{
            if (team == 2)
            {
                return Mathf.Clamp(baseAtkSpeed + atkSpeedAdd, 0, 10);
            }

            return Mathf.Clamp((baseAtkSpeed + atkSpeedAdd) * atkSpeedRateCorrect + atkSpeedCorrect, 0, 10);
		}
		set		
		{
            if (team == 2)
            {
                atkSpeedAdd = value - baseAtkSpeed;
            }
            else
            {
                atkSpeedAdd = (value - atkSpeedCorrect) / atkSpeedRateCorrect - baseAtkSpeed;
            }
		}
    }

    /// <summary>
    /// 基础的受击伤害减免
    /// </summary>
    public float baseHitDamageRate = 1;

    /// <summary>
    /// 基础受到伤害比率,通过计算公式,获取最终值,计算依据为,hitDamageRateAdd属性
    /// </summary>
    public float hitDamageRate
    {
		get
		{
            return Mathf.Clamp(baseHitDamageRate + hitDamageRateAdd, 0, 10);
		}
		set		
		{
            hitDamageRateAdd = value - baseHitDamageRate;
		}
    }
    
    /// <summary>
    /// 基础移速
    /// </summary>
    public float baseMovSpeed = 0;
    
    /// <summary>
    /// 移速增益属性,加速
    /// </summary>
    public float movSpeedAdd = 0;
    
    /// <summary>
    /// 移速,通过计算公式,获取最终值,计算依据为,movSpeedAdd属性
    /// </summary>
    public float movSpeed
    {
		get
		{
            return Mathf.Clamp(baseMovSpeed + movSpeedAdd, 0, 10);
		}
		set		
		{
			movSpeedAdd = value - baseMovSpeed;
		}
    }
    
    /// <summary>
    /// 角色生命比率
    /// </summary>
    public float hpRate
    {
		get
		{
			if (maxHp == 0)
			{
				return 0;
			}
			
			return hp / maxHp;
		}
    }
    
    /// <summary>
    /// 魔法比率
    /// </summary>
    public float spRate
    {
		get
		{
			if (maxSp == 0)
			{
				return 0;
			}
			
			return sp / maxSp;
		}
    }


    /// <summary>
    /// 蓄力系数
    /// </summary>
    public float actSpd = 10;

    /// <summary>
    /// 蓄力值最大值,根据角色配置决定的
    /// </summary>
    public float actMaxPow = 100;

    /// <summary>
    /// 蓄力值
    /// </summary>
    public float actPow = 0;
    
    /// <summary>
    /// 蓄力值比率
    /// </summary>
    public float actRate
    {
		get
		{
			if (actPow == 0)
			{
				return 0;
			}
			
			return actPow / actMaxPow;
		}
    }
    
    /// <summary>
    /// 蓄力方向反转系数
    /// </summary>
    public float actOCRate = 0;
    
    /// <summary>
    /// 反方向控制时间
    /// </summary>
    public float converselyTime = 1;

    /// <summary>
    /// 设置hp,只设置不会触发事件
    /// </summary>
    /// <param name="_hp"></param>
    public void FastSetHp(float _hp)
    {
        this._hp = _hp;
    }
    #endregion
}
