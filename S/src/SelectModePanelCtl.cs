/*
 * Mode-selection panel. On awake it binds Button0 to a parameterless handler and Button1 to an
 * ID-taking handler, and each handler logs its own message.
 */
using UnityEngine;

public class SelectModePanelCtl : PanelCtl {

    static SET.ButtonEvent et;
    static SET.IDButtonEvent eu;

    public static SelectModePanelCtl Create(EventInfo eventInfo, PanelCtl parent = null) {
        return Create<SelectModePanelCtl>(parent, eventInfo);
    }

    public override void OnAwake() {

        SerializeEventTrigger set = GameHelp.AddEvent(this, "Button0", (SET.ButtonEvent)(() => {
            Debug.Log("匹配模式");
        }));
        set = GameHelp.AddEvent(this, "Button1", (SET.IDButtonEvent)((id) => {
            Debug.Log("关卡模式");
        }));
        // set holds Button1's trigger by this point, so the id 20 applies to that button.
        set.id = 20;
    }


}
