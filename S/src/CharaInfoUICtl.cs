/*
 * Binds one character to a panel prefab and keeps its name, gold, health, stamina and action bars
 * in step with that character every frame. OnAwake finds the child objects by name: only HpBind is
 * required, and any other missing child leaves its field null. Create instantiates the prefab,
 * assigns the character through the charaCtl setter, and then parents the panel into the UI.
 * Assigning a different character resets the idle timer and the health baseline. Update compares
 * the live health rate with that baseline to spawn red damage chips, then fades the health bar
 * once the timer runs out, unless lockAlpha is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaInfoUICtl : MonoScriptBase
{
    //血量条绑定ui，用于不在显示范围时渐隐
    public bool lockAlpha = false;//正在使用的ui为锁定显示
    private UIBindCtl uiBindCtl;//用于控制它的显示隐藏
    private ValueBarCtl hpBindCtl;//控制它的生命条
    private ValueBarCtl spBindCtl;
    private ValueBarCtl actBindCtl;
    public bool bindMaxHpWidth = false;
    private CharaCtl _charaCtl;
    /// <summary>
    /// Seconds left before the health bar starts fading. It is set to 3 on a new character or a
    /// health change and counted down in Update.
    /// </summary>
    private float timer;

    /// <summary>
    /// The health rate at the last change, used to size damage chips. A fall from 0.8 to 0.5 gives
    /// a chip of 0.3.
    /// </summary>
    private float lastHpRate;

    /// <summary>
    /// Written on every assignment, including one with the same character. Update only reacts to
    /// health changes while this equals charaCtl.
    /// </summary>
    private CharaCtl lastCharaCtl;//为了控制变化一次

    public ItemUIGroup weponGroup { get; set; }
    private Transform weponRoot;
    public bool createSwap = true;
    public string valueBarSwap = string.Empty;

    public RectTransform rectTransfrom { get; set; }
    public CharaCtl charaCtl
    {
        get
        {
            return _charaCtl;
        }
        set
        {
            // Recorded before the equality check, so reassigning the current character still
            // updates it.
            lastCharaCtl = value;
            if (_charaCtl != value)
            {
                //出现显示
                if (!lockAlpha)//正在使用的ui不显示
                {
                    timer = 3;
                    hpBindCtl.alpha = 1;
                    // The baseline becomes the rate the bar currently shows, and the next Update
                    // measures the new character's health against it.
                    lastHpRate = hpBindCtl.rate;
                }
                //刷新名称
                _charaCtl = value;
                // With a null character the old name and number stay on screen.
                if (text != null && _charaCtl != null)
                {
                    text.text = _charaCtl.info.name;
                    if (hpBindCtl.num != null)
                    {
                        hpBindCtl.num.text = _charaCtl.info.hp.ToString("f0");
                    }
                }

                if (bindMaxHpWidth)
                {
                    if (_charaCtl != null)
                    {
                        // Bar width grows with max health. For maxHp 400 it is 400/4+50 = 150,
                        // clamped to 50..600, so a maxHp of 2200 or more gives 600.
                        float width = Mathf.Clamp(_charaCtl.info.maxHp / 4 + 50, 50, 600);
                        hpBindCtl.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                    }
                }

                hpBindCtl.Update();//先刷新获取当前数据
                if (hpBindCtl.bgBind != null)
                {
                    hpBindCtl.bgBind.Renew();
                }
            }
        }
    }
    public Text text { get; set; }
    public Text coin { get; set; }
    public Image icon { get; set; }
    public Text num { get; set; }

    public void AddWeponUI(CharaCtl.EquipInfo equipInfo)
    {
        var itemUICtl = ItemUICtl.Create(weponRoot, equipInfo, weponGroup);
        weponGroup.index = itemUICtl.index;
        // Each weapon icon sits 64 units right of the previous one. With three items in the group
        // after creation, the new one goes to x = 128.
        itemUICtl.rectTrs.anchoredPosition = new Vector3(64 * (weponGroup.itemList.Count - 1), 0);
    }

    public void SwapWeponUI(int index, CharaCtl.EquipInfo equipInfo)
    {
        weponGroup.index = index;
        // The sprite path is "Icon/Item@" followed by the equipment name.
        weponGroup.SwapIcon(index,Game.Spt("Icon/Item@" + equipInfo.equipName));
    }

    public override void OnAwake()
    {
        //群组
        weponGroup = new ItemUIGroup();
        weponRoot = transform.Find("WeponRoot");
        
        //其他
        uiBindCtl = transform.GetComponent<UIBindCtl>();
        // No null check here, so the prefab must contain a HpBind child with a ValueBarCtl.
        hpBindCtl = transform.Find("HpBind").GetComponent<ValueBarCtl>();
        rectTransfrom = GetComponent<RectTransform>();
        var spBindTrs = transform.Find("SpBind");
        if (spBindTrs != null)
        {
            spBindCtl = spBindTrs.GetComponent<ValueBarCtl>();
        }
        var actBindTrs = transform.Find("ActBind");
        if (actBindTrs != null)
        {
            actBindCtl = actBindTrs.GetComponent<ValueBarCtl>();
        }
        var textTrs = transform.Find("Name");
        if (textTrs != null)
        {
            text = textTrs.GetComponent<Text>();
        }
        var coinTrs = transform.Find("Coin");
        if (coinTrs != null)
        {
            coin = coinTrs.GetComponent<Text>();
        }
        var iconTrs = transform.Find("Icon");
        if (iconTrs != null)
        {
            icon = iconTrs.GetComponent<Image>();
        }
        var numTrs = transform.Find("Num");
        if (numTrs != null)
        {
            num = numTrs.GetComponent<Text>();
        }

        // Starting from the bar's own rate keeps the first Update from reading the initial value
        // as damage.
        lastHpRate = hpBindCtl.rate;
    }

    public void CreateHpReduce(float rate)
    {
        var color = Color.red;

        // rate is the fraction of health lost since the last change, drawn in red, with
        // valueBarSwap passed through.
        hpBindCtl.CreateSwap(rate, color,1,valueBarSwap);
    }

    public void RateLastReset(float rate = 0)
    {
        lastHpRate = rate;
    }
    //变化值
    public void Update()
    {
        //生命单位
        if (charaCtl != null)
        {
            if (coin != null)
            {
                coin.text = charaCtl.info.gold.ToString();
            }
            // Health and stamina go through AimLerpRate, while the action bar's rate is assigned
            // directly below.
            hpBindCtl.AimLerpRate(charaCtl.info.hpRate);
            if (spBindCtl != null)
            {
                spBindCtl.AimLerpRate(charaCtl.info.spRate);
            }
            if (actBindCtl != null)
            {
                actBindCtl.rate = charaCtl.info.actRate;
            }

            //上次超地方在这一次的时候才触发改变
            if (lastCharaCtl == charaCtl && lastHpRate != charaCtl.info.hpRate)
            {
                // A drop from 0.8 to 0.5 gives 0.3 and a chip. A heal gives a negative value, so
                // only the number and the baseline change.
                float rate = lastHpRate - charaCtl.info.hpRate;
                if (rate > 0)
                {
                    if (createSwap)
                        CreateHpReduce(rate);
                }
                if (hpBindCtl.num != null)
                {
                    hpBindCtl.num.text = charaCtl.info.hp.ToString("f0");
                }

                lastHpRate = charaCtl.info.hpRate;

                if (!lockAlpha)//正在使用的ui不显示
                {
                    timer = 3;
                    hpBindCtl.alpha = 1;
                }
            }
            //是否显示
            if (!lockAlpha)
            {
                if (timer > 0)
                {
                    timer -= Time.deltaTime;
                }
                else
                {
                    // Once the timer is spent, alpha drops by deltaTime each frame, so a fully
                    // shown bar fades in about one second. The timer is held at 0 meanwhile.
                    if (hpBindCtl.alpha > 0)
                    {
                        hpBindCtl.alpha -= Time.deltaTime;
                    }
                    timer = 0;
                }
            }
        }
        else
        {
            // Without a character the bar keeps fading out unless it is locked.
            if (!lockAlpha)
            {
                if (hpBindCtl.alpha > 0)
                {
                    hpBindCtl.alpha -= Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// 使用已有的预设制作一个ui对象
    /// </summary>
    public static CharaInfoUICtl Create(CharaCtl charaCtl, string tag="",bool autoWidth=true)
    {
        // The prefab name is "CharaInfoUI" plus tag. charaCtl must not be null, because its
        // shapeCollider is read below.
        var cui = Game.Instantiate<CharaInfoUICtl>(Game.UIObj("CharaInfoUI" + tag));

        cui.charaCtl = charaCtl;
        if (cui.uiBindCtl != null)
        {
            cui.uiBindCtl.bind = charaCtl.shapeCollider;
        }
        if (autoWidth)
        {
            // This runs after the setter, so it overrides any bindMaxHpWidth size. A collider
            // world x scale of 1.5 gives a width of 150.
            cui.hpBindCtl.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, charaCtl.shapeCollider.transform.lossyScale.x * 100);
        }

        GameManager.SetUIParent(cui.transform, false);

        return cui;
    }
}
