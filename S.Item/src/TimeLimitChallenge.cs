/*
 * Challenge item priced at 20 gold. Using it spawns characters on the current map node and shows a
 * 30-second countdown label. The countdown, its timer and the treasure level live in the label
 * callback's event params. Time running out opens a portal; clearing the enemy team first opens a
 * portal, closes the node and drops a senior treasure chest.
 */
using UnityEngine;

namespace S.Item
{
	public class TimeLimitChallenge : ChallengeCertificate
	{
		protected override void OnStart()
		{
			base.OnStart();
			gold = 20;
		}

		protected override void OnUse(EventInfo eventInfo)
		{
			// The treasure level grows by 50 per team1 player: 1 player gives 150, and 2 players
			// give 200.
			var treasureValue = (1 + (BattlePanelCtl.lastBattlePanel.team1.playerCount * 0.5f))*100;

			MapNodeCtl.lastMapNode.CreateChara(true);

			var cdTimer = new CDTimer(1);

			var timeLimit = 30f;

			TaskLabelCtl.Create("限时挑战",new EventInfo(e =>
			{
				var taskLabelCtl = e.GetInvokeParams<TaskLabelCtl>();
				var labelTimer = e.GetParams<CDTimer>(0);
				var timeLeft = e.GetParams<float>(1);

				// The one-second CDTimer gates the countdown, and the bar shows the remaining
				// fraction of 30.
				labelTimer.Renew();
				taskLabelCtl.valueBar.rate = timeLeft / 30f;
				if (labelTimer.canUse)
				{
					
					timeLeft-=1;
					// timeLeft is a local copy, so it is written back into param slot 1; otherwise
					// every call would restart from 30.
					e.SetParams(1, timeLeft);
					taskLabelCtl.des.text = timeLeft.ToString();
					labelTimer.Use();
					if (timeLeft <= 0)
					{
						MapNodeCtl.CreatePortal();
						Object.Destroy(taskLabelCtl.gameObject);
					}
				}

				// The win check waits until the timer value exceeds 1, then needs team2 to be
				// empty. The chest's level comes from param slot 2.
				if (labelTimer.timer > 1)
				{
					var mapNodeCtl = MapNodeCtl.lastMapNode;
					if (BattlePanelCtl.lastBattlePanel.team2.charaList.Count == 0)
					{
						var treasureLevel = e.GetParams<float>(2);
						MapNodeCtl.CreatePortal();
						mapNodeCtl.CloseNode();
						mapNodeCtl.CreateTreasure("SeniorTreasureChest",treasureLevel);
						Object.Destroy(taskLabelCtl.gameObject);
					}
				}
			},"",cdTimer,timeLimit,treasureValue));
		}
	}
}
