/*
 * Passes animator state entry and exit to the AnimatorHelp registered in AniHelpDic under the
 * animated GameObject's instance ID; animators with no entry are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActBehaviorCtl : StateMachineBehaviour
{
    /// <summary>
    /// Static and shared by all animators, keyed by the Animator's own GameObject instance ID, so
    /// an entry made under a parent's ID is never found.
    /// </summary>
    public static Dictionary<int, AnimatorHelp> AniHelpDic = new Dictionary<int, AnimatorHelp>();

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var dicKey = animator.gameObject.GetInstanceID();
        if (AniHelpDic.ContainsKey(dicKey))
        {
            var aniHelp = AniHelpDic[dicKey];
            aniHelp.StateEnter(stateInfo);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var dicKey = animator.gameObject.GetInstanceID();
        if (AniHelpDic.ContainsKey(dicKey))
        {
            var aniHelp = AniHelpDic[dicKey];
            aniHelp.StateExit(stateInfo);
        }
    }
}
