/*
 * Login panel with name and password fields. Registered opens a registration child panel whose
 * callback fills both fields with the name and password it passes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanelCtl : PanelCtl
{
    public InputField playerPassword;
    public InputField playerName;
    public static LoginPanelCtl Create(PanelCtl parent = null, EventInfo eventInfo = null)
    {
        return Create<LoginPanelCtl>(parent, eventInfo);
    }
    public void Registered()
    {
        RegisteredPanelCtl.Create(this, new EventInfo(new GeneralEvent(e =>
        {
            // Invoke parameters 0 and 1 are read as name and password.
            string name = e.GetInvokeParams<string>(0);
            string pwd = e.GetInvokeParams<string>(1);
            playerName.text = name;
            playerPassword.text = pwd;
        }
        )));
    }
    public void Login()
    {
    }
}
