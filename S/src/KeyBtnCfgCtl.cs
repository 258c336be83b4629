/*
 * One row of the key configuration list, showing a localized action name and its bound KeyCode.
 * Create(keyInfo) fills the row from a stored KeyInfo. KeyChose opens a picker panel whose
 * callback writes the chosen KeyCode back into the row, where KeyConfigPanelCtl reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyBtnCfgCtl : MonoBehaviour
{
    public Text keyCodeLabel
    {
        get;
        set;
    }

    public Text keyNameLabel
    {
        get;
        set;
    }

    public KeyCode keyCode
    {
        get;
        set;
    }

    public RectTransform rectTrans
    {
        get;
        set;
    }

    public void Awake()
    {
        keyCodeLabel = transform.Find("code").GetComponent<Text>();
        keyNameLabel = transform.Find("name").GetComponent<Text>();
        rectTrans = GetComponent<RectTransform>();
    }

    public void KeyChose()
    {
        KeyChosePanelCtl.Create(new EventInfo(new GeneralEvent((e) =>
        {
            // The picker passes the chosen key as the first invoke parameter. Only the code label
            // changes; the name is left as it was.
            keyCode = e.GetInvokeParams<KeyCode>(0);
            keyCodeLabel.text = keyCode.ToString();
        })));
    }

    public static KeyBtnCfgCtl Create()
    {
        return Game.Instantiate<KeyBtnCfgCtl>(Game.UIObj("KeyBtnCfg"));
    }

    public static KeyBtnCfgCtl Create(KeyConfigPanelCtl.KeyInfo keyInfo)
    {
        KeyBtnCfgCtl kbcc = Game.Instantiate<KeyBtnCfgCtl>(Game.UIObj("KeyBtnCfg"));
        // The label shows the language-pack text found under keyName, while keyName itself keeps
        // the untranslated key used when saving.
        kbcc.keyNameLabel.text = GameManager.languagePack.keyInfo.kvInfoDic[keyInfo.keyName].value;
        kbcc.keyCode = (KeyCode)keyInfo.keyCode;
        kbcc.keyName = keyInfo.keyName;
        kbcc.keyCodeLabel.text = kbcc.keyCode.ToString();
        return kbcc;
    }

    public string keyName
    {
        get;
        set;
    }
}
