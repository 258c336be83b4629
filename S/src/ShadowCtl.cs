/*
 * Ground shadow for a character. Awake finds the parent's BoxShape child and sizes the shadow from
 * it. Every frame, including in edit mode, Update shrinks and fades the shadow as BoxShape's
 * parent rises, up to 2.5 units. It also pins the shadow at y 0.1 under that parent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShadowCtl : MonoBehaviour {
    public bool lockAngle;

    public Vector3 eulerAngles;
    
    Transform shapeTrs;
    
    CharaCtl charaCtl;

    public SpriteRenderer render { get; set; }

    static readonly float zoom = 1.6f;
    static readonly float limitHeight = 2.5f;

    public bool alphaLock { get; set; }

    public void Awake() {
        render = transform.GetComponent<SpriteRenderer>();
        if (transform.parent != null) {
            shapeTrs = transform.parent.Find("BoxShape");
            if (shapeTrs != null) {
                // The initial size uses BoxShape's local scale; Update later uses its world
                // (lossy) scale.
                transform.localScale = Vector3.one * shapeTrs.localScale.x * zoom;
                //寻找父亲的CharaCtl对象
                charaCtl = CharaCtl.TransformFindCharaCtl(transform.parent);
            }
        }
    }

    void Start() {
    }

    void Update() {
        // alphaLock stops the whole update: scale and position as well as alpha.
        if (shapeTrs != null && !alphaLock) {
            //控制阴影随角色高度变化而淡出
            float y = Mathf.Clamp(shapeTrs.parent.localPosition.y, 0, limitHeight);
            // Height 0 gives intensity 1, alpha 0.7 and full size; 2.5 or higher gives intensity
            // 0.5, alpha 0.5 and half size.
            float intensity = (1 - y / limitHeight) * .5f + .5f;
            render.color = GameHelp.SetAlpha(render.color, intensity * 0.4f + .3f);

            transform.localScale = Vector3.one * shapeTrs.lossyScale.x * intensity * zoom;
            Vector3 pos = shapeTrs.parent.position;
            pos.y = 0.1f;
            if (lockAngle) {
                transform.eulerAngles = eulerAngles;
            }
            transform.position = pos;
        }
    }
}
