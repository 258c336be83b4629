/*
 * A loading panel holding a title Text and a ValueBarCtl, created through the generic
 * PanelCtl.Create with optional parent and event callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesLoadPanel : PanelCtl
{
    public Text title;
    public ValueBarCtl bar;



    public static ResourcesLoadPanel Create(
        PanelCtl parent = null,
        EventInfo returnEvent = null,
        EventInfo closeEvent = null)
    {
        return PanelCtl.Create<ResourcesLoadPanel>(parent, returnEvent, closeEvent);
    }
}
