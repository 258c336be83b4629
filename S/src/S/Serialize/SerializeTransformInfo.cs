/*
 * Stores a Transform's local position, scale and euler angles; ReadValue writes them back onto a
 * transform.
 */
using UnityEngine;
using System.Collections.Generic;

namespace S.Serialize
{
	public class SerializeTransformInfo : SerializeBase
	{
		public Vector3 position;
		public Vector3 scale;
		public Vector3 angle;
		public SerializeTransformInfo()
		{

		}
		public SerializeTransformInfo(Transform transfrom)
		{
			this.position = transfrom.localPosition;
			this.scale = transfrom.localScale;
			this.angle = transfrom.localEulerAngles;
		}
		public SerializeTransformInfo(List<byte> byteList)
			: base(byteList)
		{

		}
		public void ReadValue(Transform transfrom)
		{
			transfrom.localPosition = this.position;
			transfrom.localScale = this.scale;
			// Rotation is kept as euler angles, so it is rebuilt through localEulerAngles rather
			// than copied as a quaternion.
			transfrom.localEulerAngles = this.angle;
		}
	}
}
