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
			var maxEnemyCount = (1 + (BattlePanelCtl.lastBattlePanel.team1.playerCount * 0.5f))*100;

			MapNodeCtl.lastMapNode.CreateChara(true);

			var cdTimer = new CDTimer(1);

			var timeLimit = 30f;

			TaskLabelCtl.Create("限时挑战",new EventInfo(e =>
			{
				var taskLabelCtl = e.GetInvokeParams<TaskLabelCtl>();
				var labelTimer = e.GetParams<CDTimer>(0);
				var result = e.GetParams<float>(1);

				labelTimer.Renew();
				taskLabelCtl.valueBar.rate = result / 30f;
				if (labelTimer.canUse)
				{
					
					result-=1;
					e.SetParams(1, result);
					taskLabelCtl.des.text = result.ToString();
					labelTimer.Use();
					if (result <= 0)
					{
						MapNodeCtl.CreatePortal();
						Object.Destroy(taskLabelCtl.gameObject);
					}
				}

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
			},"",cdTimer,timeLimit,maxEnemyCount));
		}
	}
}
