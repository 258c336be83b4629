/*
 * Base for items used by hand: it turns off auto pickup and appends the ManualUse tag. Its three
 * helpers each show the item's icon in the Catch part, play the Use, Throw or PickUp animation,
 * root the character until the "end" event, and register the caller's callback on the animation.
 */
using UnityEngine;

namespace S.Item
{
	public class ManualUse : ItemBase
	{
		protected override void OnStart()
		{
			autoPickUp = false;
			tag += " ManualUse";
		}

		/// <summary>
		/// The caller's EventInfo is retagged "use", which overwrites any tag it had. This makes it
		/// fire at the animation's use event.
		/// </summary>
		protected void UseAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
		{
			// The icon path is built as Icon/Item@ plus name, so a sprite with that name must
			// exist.
			charaCtl.GetPart("Catch").render.sprite = Game.Spt("Icon/Item@" + name);
			charaCtl.aniPlayer.Play("Use");
			// Root status and move = false stop the character. Only the status goes back to None
			// at "end"; movement is not re-enabled here.
			charaCtl.specialStatus = CharaCtl.SpecialStatus.Root;
			charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
			{
				charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
			}, "end"));
			charaCtl.aimMove.move = false;
			charaCtl.aniPlayer.speed = 1;
			eventInfo.tag = "use";
			charaCtl.aniPlayer.AddEvent(eventInfo);
		}

		protected void ThrowAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
		{
			charaCtl.GetPart("Catch").render.sprite = Game.Spt("Icon/Item@" + name);
			charaCtl.aniPlayer.Play("Throw");
			charaCtl.specialStatus = CharaCtl.SpecialStatus.Root;
			charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
			{
				charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
			}, "end"));
			charaCtl.aimMove.move = false;
			charaCtl.aniPlayer.speed = 1;
			eventInfo.tag = "use";
			charaCtl.aniPlayer.AddEvent(eventInfo);
		}

		protected void PickUpAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
		{
			charaCtl.GetPart("Catch").render.sprite = Game.Spt("Icon/Item@" + name);
			charaCtl.aniPlayer.Play("PickUp");
			charaCtl.specialStatus = CharaCtl.SpecialStatus.Root;
			charaCtl.aniPlayer.AddEvent(new EventInfo(e =>
			{
				charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
			}, "end"));
			charaCtl.aimMove.move = false;
			charaCtl.aniPlayer.speed = 1;
			// Unlike the other two helpers, the callback is tagged "pickUp", so the PickUp
			// animation must raise that event.
			eventInfo.tag = "pickUp";
			charaCtl.aniPlayer.AddEvent(eventInfo);
		}

	}
}
