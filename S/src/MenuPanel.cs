/*
 * Pause menu. Opening it sets both Game.worldTimeScale and Time.timeScale to 0. ResumeGame sets
 * both back to 1 and closes the panel. BackToTitle also restores time, destroys the battle, map,
 * scene and summon-circle objects when present, closes the room broadcast, client, server and UDP
 * links, and resets GameManager's mode, state and player list. It then opens the title panel
 * before closing itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : PanelCtl {

    public override void OnAwake()
    {
        // Time is frozen as soon as the panel wakes, so every way out of it has to set both scales
        // back to 1.
        Game.worldTimeScale = 0f;
        Time.timeScale = 0f;
        menuLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["MenuName"].value;
        titleBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["BackToTitleBtn"].value;
        resumeBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["ResumeGameBtn"].value;
    }

    public static MenuPanel Create(PanelCtl parent = null, EventInfo eventInfo = null)
    {
        return PanelCtl.Create<MenuPanel>(parent, eventInfo);
    }

    public void BackToTitle()
    {
        // Restored first, so the title screen and the teardown below run at normal speed.
        Game.worldTimeScale = 1f;
        Time.timeScale = 1f;
        if (BattlePanelCtl.lastBattlePanel!=null)
        {
            BattlePanelCtl.lastBattlePanel.CallDestroy();
        }

        if(MapPanelCtl.lastMapPanelCtl!=null)
        {
            MapPanelCtl.lastMapPanelCtl.CallDestroy();
        }

        if(SceneCtl.lastSceneCtl != null)
        {
            Destroy(SceneCtl.lastSceneCtl.gameObject);
        }

        if(MapNodeCtl.lastSummonCircle != null)
        {
            Destroy(MapNodeCtl.lastSummonCircle.gameObject);
        }

        // 关闭房间广播
        if(BroadcastFind.instance != null)
        {
            BroadcastFind.instance.ToClose();
        }
        // Cleared even when no broadcast instance exists.
        BroadcastFind.hasCreateRoom = false;
        if(GameManager.instance.client != null)
        {
            GameManager.instance.client.Close();
            // The disconnect handler is removed only after Close has run.
            GameManager.instance.client.disconnectedEvent = null;

        }

        // 关闭Server
        if(GameManager.instance.server != null)
        {
            GameManager.instance.server.Close();
            GameManager.instance.server.disconnectedEvent = null;
        }

        if(GameManager.instance.udpCommunicator != null)
        {
            GameManager.instance.udpCommunicator.Close();
        }

        // Global session state goes back to its idle values, and the player table is emptied,
        // before the title panel is created.
        GameManager.mode = GameManager.Mode.None;
        GameManager.gameState = GameManager.GameState.None;
        GameManager.instance.playerDic.Clear();

        // The title panel is created before Return closes this menu.
        TitlePanelCtl.Create();
        Return();
    }

    public void ResumeGame()
    {
        Game.worldTimeScale = 1f;
        Time.timeScale = 1f;
        Return();
    }

    public Text menuLabel;

    public Text titleBtnLabel;

    public Text resumeBtnLabel;
}
