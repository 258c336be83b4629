/*
 * Keeps the player key bindings and the panel that edits them. LoadKeyConfigList fills
 * KeySetting's name-to-KeyEnum map and loads Player1keyList from the stored "Player1_KeyConfig"
 * value, writing defaults when nothing is stored. At Start the panel builds one KeyBtnCfgCtl row
 * per entry. Ok copies the rows back, stores and applies them; Default only rebuilds the rows from
 * the defaults.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class KeyConfigPanelCtl : PanelCtl
{
    public Text okBtnLabel;
    public Text cancelBtnLabel;
    public Text defaultBtnLabel;
    public RectTransform btnRoot;

    List<KeyBtnCfgCtl> keyCfgCtlList = new List<KeyBtnCfgCtl>();

    /// <summary>
    /// Clearing first makes keyList mirror the rows exactly, in row order.
    /// </summary>
    public void CopyKeyBtnCfgListToInfoList(List<KeyBtnCfgCtl> btnList, ref List<KeyInfo> keyList)
    {
        keyList.Clear();
        foreach(KeyBtnCfgCtl kbcc in btnList)
        {
            keyList.Add(new KeyInfo(kbcc.keyName, kbcc.keyCode));
        }
    }

    static public List<KeyInfo> Player1keyList = new List<KeyInfo>();
    static public List<KeyInfo> Player2keyList = new List<KeyInfo>();

    static public void LoadKeyConfigList(bool defaultState = false, bool player1 = true)
    {
        // The name map is filled only on a normal load, so the default reload that Default
        // performs does not add the names a second time.
        if (!defaultState)
        {
            KeySetting.nameEnumDic.Add("Up", KeyEnum.Up);
            KeySetting.nameEnumDic.Add("Down", KeyEnum.Down);
            KeySetting.nameEnumDic.Add("Left", KeyEnum.Left);
            KeySetting.nameEnumDic.Add("Right", KeyEnum.Right);
            KeySetting.nameEnumDic.Add("Shield", KeyEnum.Shield);
            KeySetting.nameEnumDic.Add("Jump", KeyEnum.Jump);
            KeySetting.nameEnumDic.Add("AttackA", KeyEnum.AttackA);
            KeySetting.nameEnumDic.Add("AttackB", KeyEnum.AttackB);
            KeySetting.nameEnumDic.Add("AttackC", KeyEnum.AttackC);
            KeySetting.nameEnumDic.Add("Use", KeyEnum.Use);
            KeySetting.nameEnumDic.Add("Backpack", KeyEnum.Backpack);
            KeySetting.nameEnumDic.Add("Menu", KeyEnum.Menu);
        }        

        object keyListObj = Game.PSM("Game").Get("Player1_KeyConfig", false);
        // The stored value is read in both cases. Defaults win either when nothing is stored or
        // when defaults are asked for player 1.
        if (keyListObj == null || (defaultState && player1))
        {
            Player1keyList.Clear();
            Player1keyList.Add(new KeyInfo("Up", (int)KeyCode.W));
            Player1keyList.Add(new KeyInfo("Down", (int)KeyCode.S));
            Player1keyList.Add(new KeyInfo("Left", (int)KeyCode.A));
            Player1keyList.Add(new KeyInfo("Right", (int)KeyCode.D));
            Player1keyList.Add(new KeyInfo("Shield", (int)KeyCode.Space));
            Player1keyList.Add(new KeyInfo("Jump", (int)KeyCode.N));
            Player1keyList.Add(new KeyInfo("AttackA", (int)KeyCode.J));
            Player1keyList.Add(new KeyInfo("AttackB", (int)KeyCode.K));
            Player1keyList.Add(new KeyInfo("AttackC", (int)KeyCode.L));
            Player1keyList.Add(new KeyInfo("Use", (int)KeyCode.U));
            Player1keyList.Add(new KeyInfo("Backpack", (int)KeyCode.I));
            Player1keyList.Add(new KeyInfo("Menu", (int)KeyCode.Escape));
            // Defaults are stored only on a normal load. A default reload leaves storage alone
            // until Ok.
            if (!defaultState)
            {
                Game.PSM("Game").Set("Player1_KeyConfig", Player1keyList);
            }
        }
        else
        {
            // The stored object is cast directly, so it must be a List<KeyInfo>.
            Player1keyList = (List<KeyInfo>)keyListObj;
        }
    }

    public override void OnAwake()
    {
        okBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["OkBtn"].value;
        cancelBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["CancelBtn"].value;
        defaultBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["DefaultBtn"].value;
    }


    private void Start()
    {
        ReLoadKeyBtnCfgCtlList();
    }

    void ReLoadKeyBtnCfgCtlList()
    {
        foreach (KeyBtnCfgCtl kb in keyCfgCtlList)
        {
            Destroy(kb.gameObject);
        }
        keyCfgCtlList.Clear();

        foreach (KeyInfo ki in Player1keyList)
        {
            KeyBtnCfgCtl kb = KeyBtnCfgCtl.Create(ki);
            GameHelp.SetAbsParent(kb.transform, btnRoot);
            // Rows are stacked 38 units apart starting at -20: the first at -20, the second at
            // -58, the third at -96.
            kb.rectTrans.anchoredPosition = new Vector2(kb.rectTrans.anchoredPosition.x, -20 - 38 * keyCfgCtlList.Count);
            keyCfgCtlList.Add(kb);
        }
        // Height is 38 per row plus 40, so the 12 default rows give 496.
        btnRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 38 * keyCfgCtlList.Count + 40);
    }

    public static KeyConfigPanelCtl Create(PanelCtl parent = null, EventInfo returnEvent = null, EventInfo closeEvent = null)
    {
        return Create<KeyConfigPanelCtl>(parent, returnEvent, closeEvent);
    }

    /// <summary>
    /// The rows are copied, stored and applied before the panel closes.
    /// </summary>
    public void Ok()
    {
        CopyKeyBtnCfgListToInfoList(keyCfgCtlList, ref Player1keyList);
        Game.PSM("Game").Set("Player1_KeyConfig", Player1keyList);
        GameManager.instance.ApplyKeyConfig();
        Return();
    }

    public void Default()
    {
        // LoadKeyConfigList is given a fresh list to clear and fill with defaults, and the rows
        // are rebuilt from it. The earlier list is then put back, so only the rows show the
        // defaults until Ok copies them in.
        var keyList = Player1keyList;
        Player1keyList = new List<KeyInfo>();
        LoadKeyConfigList(true, true);

        ReLoadKeyBtnCfgCtlList();
        Player1keyList = keyList;
    }

    /// <summary>
    /// The key is held as an int, and the KeyCode constructor casts to it.
    /// </summary>
    public struct KeyInfo
    {
        public string keyName;
        public int keyCode;
        public KeyInfo(string keyName, int keyCode)
        {
            this.keyName = keyName;
            this.keyCode = keyCode;
        }
        public KeyInfo(string keyName, KeyCode keyCode)
        {
            this.keyName = keyName;
            this.keyCode = (int)keyCode;
        }
    }
}
