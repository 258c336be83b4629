/*
 * The constructor sets up a kill task. It shows a message from the item, adds a task label reading
 * 0/10, and registers killEvent with team2's creation event manager. Each character that killEvent
 * receives gets a death event. Deaths of characters carrying Division, Inflammation or
 * StrongShield advance count. The tenth such death gives every team1 character 5 atk, removes the
 * label and killEvent, and completes the task. The label's update event ends the task without
 * reward once the given character's hpRate drops below 0.2.
 */
using UnityEngine;

namespace S.Item
{
    public class TaskKillDissimilationUnit : Task
    {
        private int count;
        private bool active = true;

        public TaskKillDissimilationUnit(CharaCtl charaCtl, ItemCtl itemCtl)
        {
            var msgFrame = MsgFrameCtl.Create(itemCtl.collider, "神秘老人:\r\n壮士，我在身上施展了一层祝福，如果你能够<color=#ffff00>消灭掉10个异化的怪物</color>，会获得5点攻击力的成长! 当然<color=#ffff00>请保证你的生命值一直处于20%以上，否则祝福会失效！</color>", true);
            MapNodeCtl.preMapNode.ActiveIconShadow();
            msgFrame.GoneByTime(5, 1);
            TaskLabelCtl taskLabelCtl = TaskLabelCtl.Create("消除异怪");
            taskLabelCtl.icon.sprite = Game.Spt("Icon/Room@Task");
            taskLabelCtl.des.text = count + "/" + 10;
            taskLabelCtl.rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200);
            EventInfo killEvent = new EventInfo(new MixedEvent((e) =>
            {
                CharaCtl createdChara = e.GetInvokeParams<CharaCtl>(0);
                // Once the task is inactive it returns true and attaches nothing.
                if (!active) return true;
                // Death event parameters: 0 is the label, 1 is the int 0, and 2 is killEvent,
                // which is needed to unregister it on success.
                createdChara.AddDeathEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    // Re-checked because characters created earlier can die after the task has
                    // finished.
                    if (!active) return;
                    TaskLabelCtl label = _e.GetParams<TaskLabelCtl>(0);
                    // A label destroyed by the failure path compares equal to null in Unity, so
                    // such deaths are ignored.
                    if (label == null) return;
                    CharaCtl deadChara = _e.GetInvokeParams<CharaCtl>(0);
                    if (deadChara.HasBuff("Division") || deadChara.HasBuff("Inflammation") || deadChara.HasBuff("StrongShield"))
                    {
                        count++;
                        label.des.text = count + "/" + 10;
                        if (count >= 10)
                        {
                            // Cleared before the reward so no further death or creation counts.
                            active = false;
                            Object.Destroy(label.gameObject);
                            for (int j = 0; j < BattlePanelCtl.lastBattlePanel.team1.charaList.Count; j++)
                            {
                                BattlePanelCtl.lastBattlePanel.team1.charaList[j].info.atk += 5;
                            }
                            complete = true;
                            // killEvent is read back from parameter 2 and removed from team2's
                            // creation events.
                            EventInfo eventInfo = _e.GetParams<EventInfo>(2);
                            BattlePanelCtl.lastBattlePanel.team2.createEventManager.RemoveEvent(eventInfo);
                        }
                    }
                }), "", e.GetParams<TaskLabelCtl>(0), e.GetParams<int>(1), e));

                return false;
            }), "", taskLabelCtl, 0);
            taskLabelCtl.updateEvent = new EventInfo(new GeneralEvent((e) =>
            {
                // Failure path: unregisters killEvent (parameter 0), destroys the label and marks
                // the task complete.
                if (e.GetParams<CharaCtl>(1).info.hpRate < 0.2f)
                {
                    var tempTaskLabelCtl = e.GetParams<TaskLabelCtl>(2);
                    BattlePanelCtl.lastBattlePanel.team2.createEventManager.RemoveEvent(e.GetParams<EventInfo>(0));
                    Object.Destroy(tempTaskLabelCtl.gameObject);
                    complete = true;
                }
            }), "", killEvent, charaCtl, taskLabelCtl);
            BattlePanelCtl.lastBattlePanel.team2.createEventManager.AddEvent(killEvent);
        }
    }
}
