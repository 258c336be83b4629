/*
 * Create instantiates the GroupPanel prefab and sets it up under the given parent, which defaults
 * to the root UI panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupPanelCtl : PanelCtl
{
    public static void Create(PanelCtl parent = null, EventInfo eventInfo = null)
    {
        if (parent == null)
            parent = GameManager.UIRootPanelCtl;

        GroupPanelCtl ctl = Game.Instantiate<GroupPanelCtl>(Game.SObj("GroupPanel"));
        ctl.BaseSet(parent, eventInfo, null);
    }
}
