/*
 * Creates a message panel under a parent panel and fills its title and main text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MsgPanelCtl : PanelCtl
{
    public Text title;
    public Text main;

    public static MsgPanelCtl Create(PanelCtl parent, string title, string main)
    {
        var p = PanelCtl.Create<MsgPanelCtl>(parent);
        p.title.text = title;
        p.main.text = main;
        return p;
    }
}
