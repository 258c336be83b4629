/*
 * NPC item that hands out a task. On the first pickup, it locks the item controller, creates the
 * TaskKillDissimilationUnit task and plays a talk-and-use animation. Acceptance is recorded at the
 * animation's use event. Later pickups only show a speech bubble, and OnPickUp returns false in
 * both cases.
 */
using UnityEngine;

namespace S.Item
{
	public class Elder : ItemBase
	{
		/// <summary>
		/// Set by OnBind. UseAniPlay plays Talk on it, so binding must happen before the first
		/// pickup.
		/// </summary>
		ItemCtl itemCtl;
		int count;
		/// <summary>
		/// This only becomes true at the animation's "use" event, not at the moment of pickup.
		/// </summary>
		bool wasAccept;

		protected override void OnStart()
		{
			tag += " Elder";
		}

		protected override void OnBind(ItemCtl itemCtl)
		{
			this.itemCtl = itemCtl;
		}

		protected override string OnDescription(CharaCtl charaCtl)
		{
			return "嘿！壮士，快过来！给你看样好东西！";
		}

		protected void UseAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
		{
			itemCtl.aniPlayer.Play("Talk");
			charaCtl.aniPlayer.Play("Use");
			// Root status plus stopped movement pin the character. Only the status is restored to
			// None, at the "end" event.
			charaCtl.specialStatus = CharaCtl.SpecialStatus.Root;
			charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
			{
				charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
			}, "end"));
			charaCtl.aimMove.move = false;
			charaCtl.aniPlayer.speed = 1;
			charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
			{
				EffectCtl.Create(charaCtl.indicatorTrs, Vector3.zero, "ParSys/BleedyAggregate").OrderBind(charaCtl.order);
				// At the "effect" event, a blood aggregate effect is bound to the character's draw
				// order, and the rest of the animation slows to 0.65 speed rate.
				charaCtl.aniPlayer.speedRate = 0.65f;
			}, "effect"));
			eventInfo.tag = "use";
			charaCtl.aniPlayer.AddEvent(eventInfo);
		}

		protected override bool OnPickUp(EventInfo eventInfo)
		{
			var itemCtl = eventInfo.GetParams<ItemCtl>(3);
			var charaCtl = eventInfo.GetParams<CharaCtl>(0);
			if (!wasAccept)
			{
				// The item controller comes from params slot 3 and the character from slot 0.
				itemCtl.lockState = true;
				Task.Create(charaCtl, itemCtl, "TaskKillDissimilationUnit");
				UseAniPlay(charaCtl, new EventInfo(e =>
				{
					wasAccept = true;
				}));
			}
			else
			{
				// Any earlier bubble is destroyed so only one message frame shows. The new one
				// fades out via GoneByTime(2, 1).
				if (charaCtl.lastMsgFrameCtl != null)
				{
					Object.Destroy(charaCtl.lastMsgFrameCtl.gameObject);
				}
				charaCtl.lastMsgFrameCtl = MsgFrameCtl.Create(charaCtl.shapeCollider, "我会好好完成该做的事情的！", true);
				charaCtl.lastMsgFrameCtl.GoneByTime(2, 1);
			}

			return false;
		}
	}
}
