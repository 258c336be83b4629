/*
 * The constructor shows a message from the item, adds a task label, and registers killEvent with
 * team2's creation event manager. killEvent attaches a death event to each character it receives.
 * Each death of a character with the Division, Inflammation or StrongShield buff advances count.
 * At 10 the task gives every team1 character 5 atk, removes the label and killEvent, and marks
 * itself complete. If the given character's hpRate falls below 0.2, the label's update event
 * cancels the task without the reward.
 */
using UnityEngine;

namespace S.Item
{
    public class TaskFirstGuide : Task
    {
        private int count;
        private bool active = true;

        public TaskFirstGuide(CharaCtl charaCtl, ItemCtl itemCtl)
        {
            var msgFrame = MsgFrameCtl.Create(itemCtl.collider, "神秘老人:\r\n首先，我告诉你武器可以同时配三把，你可以用" + GameManager.player1Ctl.GetKeyName(KeyEnum.A) + GameManager.player1Ctl.GetKeyName(KeyEnum.B) + GameManager.player1Ctl.GetKeyName(KeyEnum.C) + "中的任意按键拾取，现在就去，不要问为什么，因为这是教程!", true);
            MapNodeCtl.preMapNode.ActiveIconShadow();
            msgFrame.GoneByTime(5, 1);
            TaskLabelCtl taskLabelCtl = TaskLabelCtl.Create("拾取武器");
            taskLabelCtl.icon.sprite = Game.Spt("Icon/Room@Task");
            taskLabelCtl.des.text = count + "/" + 3;
            taskLabelCtl.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200);
            EventInfo killEvent = new EventInfo(new MixedEvent((e) =>
            {
                CharaCtl createdChara = e.GetInvokeParams<CharaCtl>(0);
                // Returns true as soon as the task is inactive, without attaching a death event.
                if (!active) return true;
                // Death event parameters: 0 is the label, 1 is the int 0 passed to killEvent, and
                // 2 is killEvent itself, used later to unregister it.
                createdChara.AddDeathEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    // Checked again here because characters created before completion can still
                    // die afterwards.
                    if (!active) return;
                    TaskLabelCtl label = _e.GetParams<TaskLabelCtl>(0);
                    // Also catches a label already destroyed by the failure path, since destroyed
                    // Unity objects compare equal to null.
                    if (label == null) return;
                    CharaCtl deadChara = _e.GetInvokeParams<CharaCtl>(0);
                    if (deadChara.HasBuff("Division") || deadChara.HasBuff("Inflammation") || deadChara.HasBuff("StrongShield"))
                    {
                        count++;
                        label.des.text = count + "/" + 10;
                        if (count >= 10)
                        {
                            // Cleared first so later deaths and creations stop counting.
                            active = false;
                            Object.Destroy(label.gameObject);
                            for (int j = 0; j < BattlePanelCtl.lastBattlePanel.team1.charaList.Count; j++)
                            {
                                BattlePanelCtl.lastBattlePanel.team1.charaList[j].info.atk += 5;
                            }
                            complete = true;
                            EventInfo eventInfo = _e.GetParams<EventInfo>(2);
                            BattlePanelCtl.lastBattlePanel.team2.createEventManager.RemoveEvent(eventInfo);
                        }
                    }
                }), "", e.GetParams<TaskLabelCtl>(0), e.GetParams<int>(1), e));

                return false;
            }), "", taskLabelCtl, 0);
            taskLabelCtl.updateEvent = new EventInfo(new GeneralEvent((e) =>
            {
                // Failure path: removes killEvent (parameter 0), destroys the label and marks the
                // task complete, with no atk reward.
                if (e.GetParams<CharaCtl>(1).info.hpRate < 0.2f)
                {
                    TaskLabelCtl tempTaskLabelCtl = e.GetParams<TaskLabelCtl>(2);
                    BattlePanelCtl.lastBattlePanel.team2.createEventManager.RemoveEvent(e.GetParams<EventInfo>(0));
                    Object.Destroy(tempTaskLabelCtl.gameObject);
                    complete = true;
                }
            }), "", killEvent, charaCtl, taskLabelCtl);
            BattlePanelCtl.lastBattlePanel.team2.createEventManager.AddEvent(killEvent);
        }
    }
}
