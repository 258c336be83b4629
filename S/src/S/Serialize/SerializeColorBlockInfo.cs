/*
 * Snapshots a UI ColorBlock's four state colors, multiplier and fade time. ReadValue builds a new
 * ColorBlock from them and assigns it to a button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace S.Serialize
{
	public class SerializeColorBlockInfo : SerializeBase
	{
		public float colorMultiplier;
		public Color disabledColor;
		public float fadeDuration;
		public Color highlightedColor;
		public Color normalColor;
		public Color pressedColor;
		public SerializeColorBlockInfo()
		{

		}
		public SerializeColorBlockInfo(ColorBlock colorBlock)
		{
			this.colorMultiplier = colorBlock.colorMultiplier;
			this.disabledColor = colorBlock.disabledColor;
			this.fadeDuration = colorBlock.fadeDuration;
			this.highlightedColor = colorBlock.highlightedColor;
			this.normalColor = colorBlock.normalColor;
			this.pressedColor = colorBlock.pressedColor;
		}
		/// <summary>
		/// Starts from a fresh ColorBlock, so any field not stored here takes its default rather
		/// than the button's current value. The whole block is assigned at once because ColorBlock
		/// is a struct.
		/// </summary>
		public void ReadValue(Button button)
		{
			ColorBlock colorBlock = new ColorBlock();
			colorBlock.colorMultiplier = colorMultiplier;
			colorBlock.disabledColor = disabledColor;
			colorBlock.fadeDuration = fadeDuration;
			colorBlock.highlightedColor = highlightedColor;
			colorBlock.normalColor = normalColor;
			colorBlock.pressedColor = pressedColor;
			button.colors = colorBlock;
		}
	}
}
