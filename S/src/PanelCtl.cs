/*
 * The base of every panel, and the component on UIRoot that is the default parent of the others.
 * Create instantiates the view named after the panel type without its "Ctl" (BattlePanelCtl uses
 * "BattlePanel") and sets it up under its parent. Return hands its arguments to the return event
 * and closes the panel; the close event fires when the panel is destroyed.
 */
using UnityEngine;

public class PanelCtl : NetWorkBehavior
{
    EventInfo returnEvent;
    EventInfo closeEvent;

    protected override void Awake()
    {
        base.Awake();
        OnAwake();
    }

    public virtual void OnAwake()
    {
    }

    public static T Create<T>(PanelCtl parent = null, EventInfo returnEvent = null, EventInfo closeEvent = null) where T : PanelCtl
    {
        if (parent == null) parent = GameManager.UIRootPanelCtl;
        T panel = Game.Instantiate<T>(Game.UIObj(typeof(T).Name.Replace("Ctl", "")));
        panel.BaseSet(parent, returnEvent, closeEvent);
        return panel;
    }

    /// <summary>
    /// Under UIRoot at sibling index n, so a modal panel draws over the panels before it.
    /// </summary>
    public static T Create<T>(int n, EventInfo returnEvent, EventInfo closeEvent) where T : PanelCtl
    {
        T panel = Create<T>(null, returnEvent, closeEvent);
        panel.transform.SetSiblingIndex(n);
        return panel;
    }

    public void BaseSet(PanelCtl parent, EventInfo returnEvent = null, EventInfo closeEvent = null)
    {
        GameHelp.SetAbsParent(transform, parent.transform);
        this.returnEvent = returnEvent;
        this.closeEvent = closeEvent;
    }

    /// <summary>
    /// For a panel's Cancel or Back button, which can call only a method without parameters.
    /// </summary>
    public void Return()
    {
        Return(new object[0]);
    }

    public void Return(params object[] args)
    {
        if (returnEvent != null) returnEvent.Invoke(args);
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (closeEvent != null) closeEvent.Invoke();
    }
}
