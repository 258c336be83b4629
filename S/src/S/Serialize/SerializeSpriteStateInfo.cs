/*
 * Stores the three state sprites of a UI SpriteState as resource references and resolves them back
 * through SerializeResObjectInfo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace S.Serialize
{
	public class SerializeSpriteStateInfo : SerializeBase
	{
		public SerializeResObjectInfo disabledSprite;
		public SerializeResObjectInfo highlightedSprite;
		public SerializeResObjectInfo pressedSprite;
		public SerializeSpriteStateInfo()
		{

		}
		public SerializeSpriteStateInfo(SpriteState spriteState)
		{
			this.disabledSprite = new SerializeResObjectInfo(spriteState.disabledSprite);
			this.highlightedSprite = new SerializeResObjectInfo(spriteState.highlightedSprite);
			this.pressedSprite = new SerializeResObjectInfo(spriteState.pressedSprite);
		}
		/// <summary>
		/// SpriteState is a struct, so the updated copy is returned and the caller must assign it.
		/// Every sprite field needs its info set, as the SpriteState constructor does.
		/// </summary>
		public SpriteState ReadValue(SpriteState spriteState)
		{
			spriteState.disabledSprite = disabledSprite.ReadValue<Sprite>();
			spriteState.highlightedSprite = highlightedSprite.ReadValue<Sprite>();
			spriteState.pressedSprite = pressedSprite.ReadValue<Sprite>();
			return spriteState;
		}
	}
}
