/*
 * Keeps a bone hierarchy in step with a matching hierarchy under bind. On Start, CheckNewBind
 * pairs each of this object's descendants with the bind descendant that has the same path. A
 * coroutine then applies GameHelp.LocalClone to every pair, own transform first, about every 0.01
 * s. Create adds the component and sets bind right away, before Start, so pairing sees the target.
 * Pairs are found only once, and each further CheckNewBind call appends matches again, including
 * pairs already in the list. With a null bind nothing is paired and Renew does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoneBindingCtl : MonoBehaviour
{
    public Transform bind;
    List<TransformBindInfo> bindInfoList = new List<TransformBindInfo>();

    struct TransformBindInfo
    {
        public Transform bone;
        public Transform bind;
        public TransformBindInfo(Transform bone, Transform bind)
        {
            this.bone = bone;
            this.bind = bind;
        }
    }

    private void Awake()
    {
    }

    /// <summary>
    /// WaitForSeconds resumes at most once per frame, so at normal frame rates this syncs every
    /// frame.
    /// </summary>
    const float updateTimer = 0.01f;
    Coroutine renewCoroutine;

    private void OnDestroy()
    {
        StopCoroutine(renewCoroutine);
    }

    public void Renew()
    {
            for (int i = 0; i < bindInfoList.Count; i++)
            {
                var interInfo = bindInfoList[i];
                GameHelp.LocalClone(interInfo.bone, interInfo.bind);
            }
    }

    IEnumerator IEStart()
    {
        // StartCoroutine runs this up to the first yield at once, so the pairs exist before
        // IERenew's first Renew.
        CheckNewBind();
        yield return true;
    }

    IEnumerator IERenew()
    {
        while (true)
        {
            Renew();
            yield return new WaitForSeconds(updateTimer);
        }
    }

    public void CheckNewBind()
    {
        if (bind != null)
        {
            var nowTrs = GameHelp.GetAllChildTransform(transform, false);
            var bindTrs = GameHelp.GetAllChildTransform(bind, false);
            for (int i = 0; i < nowTrs.Count; i++)
            {
                for (int k = 0; k < bindTrs.Count; k++)
                {
                    // The nested search costs descendants × bind descendants; every path match
                    // adds a pair, so duplicate paths give several pairs.
                    if (nowTrs[i].path == bindTrs[k].path)
                    {
                        bindInfoList.Add(new TransformBindInfo(nowTrs[i].transform, bindTrs[k].transform));
                    }
                }
            }
        }
    }

    private void Start()
    {
        StartCoroutine(IEStart());
        renewCoroutine = StartCoroutine(IERenew());
    }



    public static void Create(Transform trs, Transform bind)
    {
        var boneBindingCtl = trs.gameObject.AddComponent<BoneBindingCtl>();
        boneBindingCtl.bind = bind;
    }
}
