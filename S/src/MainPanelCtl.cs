/*
 * Main panel built from the "MainPanel" prefab and attached to the given parent, or to the UI root
 * when none is given.
 */
using UnityEngine;

public class MainPanelCtl : PanelCtl
{
    public void ArmyGetListInfo()
    {

    }
    public void ArmyCreate()
    {
    }
    public static MainPanelCtl Create(PanelCtl parent)
    {
        if (parent == null) parent = GameManager.UIRootPanelCtl;
        MainPanelCtl panel = Game.Instantiate<MainPanelCtl>(Game.SObj("MainPanel"));
        panel.BaseSet(parent);
        return panel;
    }
}
