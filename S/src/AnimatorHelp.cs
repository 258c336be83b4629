/*
 * Gives empty entry and exit hooks for Animator states; neither method does anything.
 */
using UnityEngine;

/// <summary>
/// Animator状态进入与退出的回调,由ActBehaviorCtl调用
/// </summary>
public class AnimatorHelp
{
    public void StateEnter(AnimatorStateInfo stateInfo)
    {
    }

    public void StateExit(AnimatorStateInfo stateInfo)
    {
    }
}
