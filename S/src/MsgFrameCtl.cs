/*
 * Message frame tied to a collider or a transform and shown inside the last battle panel. Create
 * instantiates the MsgFrame prefab, sets its text and bind target, parents it under
 * BattlePanelCtl.lastBattlePanel, and runs one UIBindCtl update so the frame starts in the right
 * spot. GoneByTime schedules a task that sets goneState; from then on Update fades the text and
 * destroys the frame once its alpha reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MsgFrameCtl : MonoBehaviour
{
    Text _textCtl;
    RectTransform _rectTrs;
    Image backGround;
    Image downArrow;
    float goneSpeed = 5f;
    bool goneState = false;
    NicerOutline nicerOutline;

    public string text
    {
        get
        {
            return textCtl.text;
        }
        set
        {
            textCtl.text = value;
        }
    }

    Text textCtl
    {
        get
        {
            if (_textCtl == null)
            {
                _textCtl = transform.Find("Text").GetComponent<Text>();
            }
            return _textCtl;
        }
    }

    public RectTransform rectTrs
    {
        get
        {
            if (_rectTrs == null)
            {
                _rectTrs = GetComponent<RectTransform>();
            }
            return _rectTrs;
        }
    }

    /// <summary>
    /// The frame is passed as the task parameter and read back in the callback. If it was destroyed
    /// before the delay ends, Unity's null check skips it. The fade speed set here replaces the
    /// field's starting value of 5.
    /// </summary>
    public void GoneByTime(float time, float goneSpeed = 1)
    {
        this.goneSpeed = goneSpeed;
        GameManager.AddTask(time, new EventInfo(new GeneralEvent(e =>
        {
            MsgFrameCtl mfc = e.GetParams<MsgFrameCtl>(0);
            if (mfc != null)
            {
                mfc.goneState = true;
            }
        }), string.Empty, this));
    }

    void UpdateGone()
    {
        if (goneState)
        {
            // Only the text alpha falls, by goneSpeed per real second. At speed 1 a fully opaque
            // text is gone after about one second.
            textCtl.color = textCtl.color.SetAlpha(textCtl.color.a - Game.RealDeltaTime(true) * goneSpeed);
            if (textCtl.color.a <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Update()
    {
        UpdateGone();
    }

    public UIBindCtl uiBindCtl
    {
        get;
        set;
    }

    void Awake()
    {
        downArrow = transform.Find("BackGround/Down").GetComponent<Image>();
        backGround = transform.Find("BackGround").GetComponent<Image>();
        nicerOutline = transform.Find("Text").GetComponent<NicerOutline>();
        uiBindCtl = GetComponent<UIBindCtl>();
    }

    public static MsgFrameCtl Create(Collider bind, string text, bool autoSize = false)
    {
        MsgFrameCtl mfc = Game.Instantiate<MsgFrameCtl>(Game.UIObj("MsgFrame"));
        mfc.text = text;
        mfc.uiBindCtl.bind = bind;
        GameHelp.SetAbsParent(mfc.transform, BattlePanelCtl.lastBattlePanel.transform);
        mfc.uiBindCtl.Update();  // 强制update一次,纠正frame位置
        if (autoSize)
        {
            // Width is 300 for text under 20 characters and 400 otherwise, so a 25-character
            // message gets 400.
            mfc.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, mfc.text.Length < 20 ? 300 : 400);
        }
        return mfc;
    }

    /// <summary>
    /// Same as the collider version, but binds a transform and sizes the frame before parenting.
    /// Both versions need lastBattlePanel to exist.
    /// </summary>
    public static MsgFrameCtl Create(Transform transform, string text, bool autoSize = false)
    {
        MsgFrameCtl mfc = Game.Instantiate<MsgFrameCtl>(Game.UIObj("MsgFrame"));
        mfc.text = text;
        mfc.uiBindCtl.bindTransform = transform;
        if (autoSize)
        {
            mfc.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, mfc.text.Length < 20 ? 300 : 400);
        }
        GameHelp.SetAbsParent(mfc.transform, BattlePanelCtl.lastBattlePanel.transform);
        mfc.uiBindCtl.Update();  // 强制update一次,纠正frame位置
        return mfc;
    }

    static GeneralEvent ia;
}
