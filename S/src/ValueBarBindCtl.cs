/*
 * Makes this bar's width trail bind's width each frame, while Renew snaps to it at once.
 */
using UnityEngine;

public class ValueBarBindCtl : MonoScriptBase
{
    RectTransform rectTrs;
    public RectTransform bind;

    public float aimTime = 0.3f;

    public override void OnAwake()
    {
        this.rectTrs = base.GetComponent<RectTransform>();
        Renew();
    }

    public void Update()
    {
        if (this.bind != null)
        {
            // Each frame closes RealDeltaTime/aimTime of the gap: at 0.03 s and aimTime 0.3, width
            // 100 easing to 0 becomes 90; frames longer than aimTime overshoot, since the lerp is
            // unclamped.
            var newWitdh = Mathf.LerpUnclamped(this.rectTrs.rect.width, this.bind.rect.width, Game.RealDeltaTime(true) / aimTime);
            this.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWitdh);
        }
    }

    public void Renew()
    {
        if (this.bind != null)
        {
            this.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bind.rect.width);
        }
    }
}
