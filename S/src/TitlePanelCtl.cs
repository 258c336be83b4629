/*
 * The first screen, made once the resources are loaded and again by the pause menu's Back to
 * title. A vertical button group opens a standalone run, the key configuration, login and select
 * mode, or quits. Player 1's Up and Down keys move the selection, AttackA or Use chooses it, and a
 * click on a button chooses it too. Keys pressed while a panel opened from here is on top are
 * spent without acting.
 */
using UnityEngine;

public class TitlePanelCtl : PanelCtl
{
    public RectTransform btnRoot;

    ButtonGroupCtl group = new ButtonGroupCtl();

    public override void OnAwake()
    {
        group.size = new Vector2(0, 40);
        AddButton("StartGameBtn", () => { BattlePanelCtl.Create(); Return(); });
        AddButton("KeyConfigBtn", () => KeyConfigPanelCtl.Create(this));
        AddButton("LoginBtn", () => LoginPanelCtl.Create(this));
        AddButton("SelectModeBtn", () => SelectModePanelCtl.Create(null, this));
        AddButton("QuitGameBtn", Application.Quit);
    }

    /// <summary>
    /// The button's label is the language-pack text of key, and its GameObject is named key.
    /// </summary>
    void AddButton(string key, System.Action action)
    {
        ButtonCtl.Create(e => action(), group, key, btnRoot).gameObject.name = key;
    }

    void Update()
    {
        PlayerControler p = GameManager.player1Ctl;
        bool last = p.KeyDownOnce(KeyEnum.Up), next = p.KeyDownOnce(KeyEnum.Down);
        bool chose = p.KeyDownOnce(KeyEnum.AttackA) | p.KeyDownOnce(KeyEnum.Use);
        if (!(last || next || chose) || GetComponentsInChildren<PanelCtl>().Length > 1) return;
        if (last) group.Last();
        if (next) group.Next();
        if (chose) group.Chose();
    }

    public static TitlePanelCtl Create()
    {
        return Create<TitlePanelCtl>();
    }
}
