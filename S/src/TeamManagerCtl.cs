/*
 * Keeps the character list of one team. CreateChara spawns a character, scales its stats and
 * registers it, while Renew prunes null, dead or team-changed entries and fires charaClearManager
 * once the team empties after having had members. FindTeamRecentTeammates and FindEnemyWithTeam
 * give each member's AI its nearest teammate or enemy, and the getters pick characters by index,
 * at random or by distance. The hasChara flag is shared by CreateChara and Renew.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 独立的小队管理器,与BattlePanelCtl 结合在一起,单独的管理
/// </summary>
public class TeamManagerCtl
{
	public int team;
	public List<CharaCtl> charaList = new List<CharaCtl>();

	/// <summary>
	/// 增加角色后,添加委托
	/// </summary>
	public EventManager createEventManager = new EventManager();

    /// <summary>
    /// 小队角色消失,是否还有
    /// </summary>
    public EventManager charaClearManager = new EventManager();

    /// <summary>
    /// 是否有角色
    /// </summary>
    bool hasChara = false;

	public TeamManagerCtl()
	{
	}

	public TeamManagerCtl(int team)
	{
		this.team = team;
	}

	#region 方法

	/// <summary>
	/// 玩家控制的队友数量
	/// </summary>
	public int playerCount
	{
		get
		{
			int count = 0;

			for (int i = 0; i < charaList.Count; i++)
			{
				var chara = charaList[i];

				// Counts living members still on this team that are not summoned units.
				if (chara != null && chara.isLiving && chara.info.team == team && !chara.isSummonedUnit)
				{
					count++;
				}
			}

			return count;
		}
	}

	/// <summary>
	/// 更新角色状态
	/// </summary>
	public void Renew()
	{
        for (int i = 0; i < charaList.Count; i++)
        {
            var chara = charaList[i];

            if (chara == null || !chara.isLiving || chara.info.team != team)
            {
                // Stepping i back after RemoveAt rechecks the element that shifted into slot i.
                charaList.RemoveAt(i);
                i--;
            }
        }

        //更新角色数量
        if (hasChara && charaList.Count == 0)
        {
            // Fires once per emptying; the handlers are cleared afterwards, so a later emptying
            // only reaches handlers added after this one.
            charaClearManager.EventInvoke();
            hasChara = false;
            //清除所有事件
            charaClearManager.Clear();
        }
	}

	public void FindTeamRecentTeammates()
	{
		// For each living member, a full scan picks the nearest other living, non-static member by
		// GetLocalDistance; if none is found the AI's recentTeammates becomes null.
		for (int i = 0; i < charaList.Count; i++)
		{
			float range = float.MaxValue;
			CharaCtl recentCharaCtl = null;
			var ai = charaList[i];

			if (!ai.isLiving)
			{
				continue;
			}

			for (int j = 0; j < charaList.Count; j++)
			{
				if (i == j)
				{
					continue;
				}

				var chara = charaList[j];

				if (chara != null && chara.isLiving && !chara.staticObj)
				{
					float rangeTmp = ai.GetLocalDistance(chara, true);

					if (rangeTmp < range)
					{
						range = rangeTmp;
						recentCharaCtl = chara;
					}
				}
			}

			if (ai.ai != null && ai != recentCharaCtl)
			{
				ai.ai.recentTeammates = recentCharaCtl;
			}
		}
	}

    /// <summary>
    /// 与指定小队查找最近的敌人
    /// 注:如果是互为小队,需要使用FindTeamRecentTeammates()查找
    /// </summary>
    /// <param name="team"></param>
    public void FindEnemyWithTeam(TeamManagerCtl team)
    {
        for (int i = 0; i < charaList.Count; i++)
        {
            float range = float.MaxValue;
            CharaCtl recentCharaCtl = null;
            var ai = charaList[i];

            if (!ai.isLiving)
            {
                continue;
            }

            // Same nearest search over the other team; an AI with no valid target there gets a
            // null enemy.
            for (int j = 0; j < team.charaList.Count; j++)
            {
                var chara = team.charaList[j];

                if (chara != null && chara.isLiving && !chara.staticObj)
                {
                    float rangeTmp = ai.GetLocalDistance(chara, true);

                    if (rangeTmp < range)
                    {
                        range = rangeTmp;
                        recentCharaCtl = chara;
                    }
                }
            }

            if (ai.ai != null)
            {
                ai.ai.enemy = recentCharaCtl;
            }
        }
    }

	/// <summary>
	/// 获取小队角色列表
	/// </summary>
	/// <returns></returns>
	public List<CharaCtl> GetAllCharas()
	{
		// Returns the live list, so changes made by callers alter the team itself.
		return charaList;
	}

	/// <summary>
	/// 获取一个随机目标
	/// </summary>
	/// <returns></returns>
	public CharaCtl GetRandomChara()
	{
		if (charaList.Count > 0)
		{
			return charaList[GameHelp.Random(0, charaList.Count - 1)];
		}

		return null;
	}

	/// <summary>
	/// 获取随机角色,但会消除某一个角色
	/// </summary>
	/// <returns></returns>
	public CharaCtl GetRandomCharaEliminate(CharaCtl charaCtl)
	{
		// A copy, so excluded picks can be removed without touching the team: with [A, B] and A
		// excluded, picking A drops it and the next pick returns B; the result is null if only A
		// remains.
		var charaList = new List<CharaCtl>(this.charaList);

		while (charaList.Count > 0)
		{
			int index = GameHelp.Random(0, charaList.Count - 1);
			var chara = charaList[index];

			if (chara != charaCtl)
			{
				return chara;
			}
			else
			{
				charaList.RemoveAt(index);
			}
		}

		return null;
	}

	/// <summary>
	/// 根据数据获取一个角色
	/// </summary>
	/// <returns></returns>
	public CharaCtl GetCharaForIndex(int index)
	{
		// Out-of-range indices clamp to the ends: with 4 characters, -3 gives 0 and 10 gives 3.
		index = Mathf.Clamp(index, 0, charaList.Count - 1);
		return charaList[index];
	}

	/// <summary>
	/// 根据数据获取一个角色,不符合规则则随机
	/// </summary>
	/// <returns></returns>
	public CharaCtl GetCharaForIndexOrRandom(int index)
	{
		// Invalid indices fall back to a random character, which is null for an empty team.
		if (index < 0 || index > charaList.Count - 1)
		{
			return GetRandomChara();
		}

		return charaList[index];
	}

	/// <summary>
	/// 获取最近的瞄准角色
	/// </summary>
	/// <returns></returns>
	public CharaCtl GetClosestAimChara(Vector3 position)
	{
		// Uses plain world distance over every listed character and returns null when the list is
		// empty.
		float min = float.MaxValue;
		CharaCtl aimChara = null;

		for (int i = 0; i < charaList.Count; i++)
		{
			var chara = charaList[i];
			var distance = chara.transform.position - position;

			if (distance.magnitude < min)
			{
				min = distance.magnitude;
				aimChara = chara;
			}
		}

		return aimChara;
	}

	/// <summary>
	/// 创建一个角色,会加入到此队伍
	/// </summary>
    public CharaCtl CreateChara(Vector3 position, string name, bool aiControl = false, string aiStartTag = "", float aiLevel = 1)
	{
        // Marks the team as populated so that a later Renew which empties it fires
        // charaClearManager.
        hasChara = true;

		var _characterMinOffset = 1.5f;
		var _characterSpace = 3f;

		var charaCtl = CharaCtl.Create(BattlePanelCtl.lastBattlePanel, team, name);

        if (!charaCtl.staticObj)
        {
            // Static objects stay out of charaList, so they are never pruned, counted or picked as
            // targets, though they still get this manager.
            charaList.Add(charaCtl);
        }
        charaCtl.aiStartTag = aiStartTag;
		charaCtl.teamManagerCtl = this; 

		float offset;
		offset = charaList.Count * _characterSpace * 0.5f + charaCtl.shapeCollider.center.y * 0.5f;
		// Draw order grows by 100 per listed member, so the third added member gets 200; a static
		// object reuses the last listed member's value.
		charaCtl.order.order = (charaList.Count - 1) * 100;
		charaCtl.transform.localPosition = position;

		//创建出ai
		charaCtl.ai = new AIBase(charaCtl, "S.AI", charaCtl.aiName, aiControl);
        charaCtl.ai.aiLevel = aiLevel;

        if (team == 2)
        {
            // The team 2 AI level is further scaled by the battle difficulty.
            charaCtl.ai.aiLevel *= BattlePanelCtl.difficultyLevel;
        }

        charaCtl.ai.CallStart();
		// Flying characters ignore gravity.
		charaCtl.rigidbody.useGravity = !charaCtl.info.fly;

        if (BattlePanelCtl.difficultyLevelName == "difLevelEasy")
        {
            // The chain assigns maxHp first, so the hp setter's cap uses the new maximum: maxHp
            // 100 becomes 300 on the easy setting, and hp becomes 300 in server or standalone
            // mode, where the setter stores values.
            charaCtl.info.hp = charaCtl.info.maxHp = charaCtl.info.maxHp * 3;

        }
        else
        {
            charaCtl.info.hp = charaCtl.info.maxHp = charaCtl.info.maxHp * 4;
        }

        // Attack is quadrupled on every difficulty.
        charaCtl.info.atk *= 4;

		// Creation listeners are told about the new character only after its AI and stats are set
		// up.
		createEventManager.EventInvokeCheckRemove(string.Empty, charaCtl);
		return charaCtl;
	}

    /// <summary>
    /// 消除一个角色
    /// </summary>
    public void Remove(CharaCtl charaCtl)
    {
        charaList.Remove(charaCtl);
    }
	#endregion
}
