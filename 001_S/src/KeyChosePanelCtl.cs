/*
 * A panel created through the base generic Create; Return passes the stored keyCode to the base
 * Return overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyChosePanelCtl : PanelCtl
{
    public Text pressKeyLabel;

    KeyCode keyCode;

    public override void OnAwake()
    {
        
    }

    public void Return()
    {
        Return(keyCode);
    }

    public static KeyChosePanelCtl Create(EventInfo eventInfo)
    {
        return Create<KeyChosePanelCtl>(100, eventInfo, null);
    }
}
