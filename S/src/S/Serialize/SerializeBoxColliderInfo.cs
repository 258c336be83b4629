/*
 * Captures a BoxCollider's trigger flag, center and size; ReadValue writes all three back onto an
 * existing collider.
 */
using UnityEngine;
using System.Collections.Generic;

namespace S.Serialize
{
	public class SerializeBoxColliderInfo : SerializeBase
	{
		public Vector3 center;
		public Vector3 size;
		public bool isTrigger;
		public SerializeBoxColliderInfo()
		{

		}
		public SerializeBoxColliderInfo(BoxCollider boxCollider)
		{
			this.isTrigger = boxCollider.isTrigger;
			this.center = boxCollider.center;
			this.size = boxCollider.size;
		}
		public SerializeBoxColliderInfo(List<byte> byteList)
			: base(byteList)
		{

		}
		/// <summary>
		/// center and size are in the collider's local space, as Unity defines them.
		/// </summary>
		public void ReadValue(BoxCollider boxCollider)
		{
			boxCollider.isTrigger = isTrigger;
			boxCollider.center = this.center;
			boxCollider.size = this.size;
		}
	}
}
