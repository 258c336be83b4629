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

    void Update()
    {
        foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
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
