using UnityEngine;

/// <summary>
/// Animator状态进入与退出的回调,由ActBehaviorCtl调用
/// </summary>
public class AnimatorHelp
{
    public delegate void StateEvent(AnimatorStateInfo stateInfo);
    public StateEvent enterEvent;
    public StateEvent exitEvent;

    public void StateEnter(AnimatorStateInfo stateInfo)
    {
        if (enterEvent != null) enterEvent(stateInfo);
    }

    public void StateExit(AnimatorStateInfo stateInfo)
    {
        if (exitEvent != null) exitEvent(stateInfo);
    }
}
