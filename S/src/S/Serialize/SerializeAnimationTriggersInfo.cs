/*
 * Copies the four trigger names of a UI AnimationTriggers into plain fields. ReadValue writes them
 * back onto a target AnimationTriggers, overwriting all four.
 */
using UnityEngine;
using UnityEngine.UI;

namespace S.Serialize
{
	public class SerializeAnimationTriggersInfo : SerializeBase
	{
		public string disabledTrigger;
		public string highlightedTrigger;
		public string normalTrigger;
		public string pressedTrigger;
		public SerializeAnimationTriggersInfo()
		{

		}
		/// <summary>
		/// Each trigger string is copied as is; a null animationTriggers throws.
		/// </summary>
		public SerializeAnimationTriggersInfo(AnimationTriggers animationTriggers)
		{
			this.disabledTrigger = animationTriggers.disabledTrigger;
			this.highlightedTrigger = animationTriggers.highlightedTrigger;
			this.normalTrigger = animationTriggers.normalTrigger;
			this.pressedTrigger = animationTriggers.pressedTrigger;
		}
		public void ReadValue(AnimationTriggers animationTriggers)
		{
			animationTriggers.disabledTrigger = disabledTrigger;
			animationTriggers.highlightedTrigger = highlightedTrigger;
			animationTriggers.normalTrigger = normalTrigger;
			animationTriggers.pressedTrigger = pressedTrigger;
		}
	}
}
