/*
 * A panel created through the base generic Create; it takes the first key pressed while it is
 * open and Return passes that keyCode to the base Return overload.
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

    static readonly KeyCode[] allKeys = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));

    void Update()
    {
        foreach (KeyCode k in allKeys)
        {
            if (Input.GetKeyDown(k))
            {
                keyCode = k;
                Return();
                return;
            }
        }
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
