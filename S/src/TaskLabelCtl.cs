/*
 * Stacks task labels vertically: each label joins a shared static list in Awake and leaves it in
 * OnDestroy. Every frame, Update places it below its original anchored position by its list index
 * times its own height, then runs updateEvent. Create instantiates the prefab under the last
 * battle panel and sets the title and event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务标签:战斗界面上自上而下排列的任务条(图标,标题,描述,进度条),每帧调用updateEvent(调用参数0为标签本身)
/// </summary>
public class TaskLabelCtl : MonoBehaviour
{
    static List<TaskLabelCtl> labelList = new List<TaskLabelCtl>();

    public Image icon { get; set; }
    public Text des { get; set; }
    public RectTransform rectTrs { get; set; }
    public ValueBarCtl valueBar { get; set; }
    public EventInfo updateEvent { get; set; }

    Vector2 orgPosition;

    void Awake()
    {
        icon = transform.Find("Icon").GetComponent<Image>();
        des = transform.Find("Des").GetComponent<Text>();
        valueBar = transform.Find("ValueBar").GetComponent<ValueBarCtl>();
        rectTrs = GetComponent<RectTransform>();
        orgPosition = rectTrs.anchoredPosition;
        labelList.Add(this);
    }

    void Update()
    {
        // For example, index 2 with a height of 40 sits 80 below orgPosition; when an earlier
        // label is destroyed, the later ones move up one slot on the next frame.
        rectTrs.anchoredPosition = orgPosition - new Vector2(0, labelList.IndexOf(this) * rectTrs.rect.height);
        if (updateEvent != null)
            updateEvent.Invoke(this);
    }

    void OnDestroy()
    {
        labelList.Remove(this);
    }

    public static TaskLabelCtl Create(string title, EventInfo updateEvent = null)
    {
        var label = Game.Instantiate<TaskLabelCtl>(Game.UIObj("TaskLabel"));
        label.transform.SetParent(BattlePanelCtl.lastBattlePanel.transform, false);
        label.transform.Find("Title").GetComponent<Text>().text = title;
        label.updateEvent = updateEvent;
        return label;
    }
}
