/*
 * Spawns the team marker object named by the character's team number, for example "TeamMark2" for
 * team 2, and parents it to that character; Awake caches its SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 小队标记
/// </summary>
public class TeamMarkCtl : MonoBehaviour
{
    SpriteRenderer spriteRenderer;

    public void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public static TeamMarkCtl Create(CharaCtl charaCtl)
    {
        var teamMarkCtl = Game.Instantiate<TeamMarkCtl>(Game.SObj("TeamMark" + charaCtl.info.team));
        GameHelp.SetAbsParent(teamMarkCtl.transform, charaCtl.transform);
        return teamMarkCtl;
    }
}
