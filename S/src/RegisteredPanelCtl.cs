/*
 * Registration panel with name, password and email input fields. Create forwards to the generic
 * PanelCtl.Create. Return passes the three field texts to the base Return overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisteredPanelCtl : PanelCtl {

    public InputField playerPassword;
    public InputField playerName;
    public InputField playerEmail;

    public static RegisteredPanelCtl Create(PanelCtl parent = null, EventInfo eventInfo = null) {
        return Create<RegisteredPanelCtl>(parent, eventInfo);
    }

    /// <summary>
    /// 注册
    /// </summary>
    public void Register() {
    }

    public void Return() {
        // The arguments go in the order name, password, email.
        Return(playerName.text, playerPassword.text, playerEmail.text);
    }

    public override void OnAwake() {
    }
}
