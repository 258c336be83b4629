/*
 * Snapshots a RectTransform's layout (pivot, anchors, offsets, size, anchored position) plus local
 * scale and euler angles. ReadValue adds a RectTransform to a GameObject and writes them back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace S.Serialize
{
	public class SerializeRectTransformInfo : SerializeBase
	{
		public Vector3 scale;
		public Vector3 angle;

		public Vector2 pivot;
		public Vector2 anchorMax;
		public Vector2 anchorMin;
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
		public Vector3 anchoredPosition3D;
		public Vector2 offsetMax;
		public Vector2 offsetMin;
		public SerializeRectTransformInfo(RectTransform transfrom)
		{
			this.pivot = transfrom.pivot;
			this.offsetMax = transfrom.offsetMax;
			this.offsetMin = transfrom.offsetMin;
			this.anchorMin = transfrom.anchorMin;
			this.anchorMax = transfrom.anchorMax;
			this.anchoredPosition = transfrom.anchoredPosition;
			this.anchoredPosition3D = transfrom.anchoredPosition3D;
			this.scale = transfrom.localScale;
			this.angle = transfrom.localEulerAngles;
			this.sizeDelta = transfrom.sizeDelta;
		}
		public SerializeRectTransformInfo(List<byte> byteList)
			: base(byteList)
		{

		}
		public void ReadValue(GameObject gameObject)
		{
			RectTransform transfrom = gameObject.AddComponent<RectTransform>();
			// Offsets and sizeDelta are derived from the anchors and anchored position, so each
			// later assignment recomputes the earlier ones; sizeDelta is set last and decides the
			// final size.
			transfrom.pivot = this.pivot;
			transfrom.anchoredPosition = this.anchoredPosition;
			transfrom.anchoredPosition3D = this.anchoredPosition3D;
			transfrom.anchorMin = this.anchorMin;
			transfrom.anchorMax = this.anchorMax;
			transfrom.offsetMax = this.offsetMax;
			transfrom.offsetMin = this.offsetMin;
			transfrom.localScale = this.scale;
			transfrom.localEulerAngles = this.angle;
			transfrom.sizeDelta = this.sizeDelta;
		}
	}
}
