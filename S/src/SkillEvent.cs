using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 技能事件
/// </summary>
public class SkillEvent : MonoBehaviour
{
    #region 方法
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
    #endregion
}
