/*
 * Captures a Rigidbody's mass, drag, angular drag, kinematic and gravity flags, interpolation,
 * collision detection mode and constraints. ReadValue writes the same eight settings back onto an
 * existing Rigidbody.
 */
using UnityEngine;
using System.Collections.Generic;

namespace S.Serialize
{
	public class SerializeRigidbodyInfo : SerializeBase
	{
		public float mass;
		public float drag;
		public float angularDrag;
		public bool isKinematic;
		public bool useGravity;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		/// <summary>
		/// RigidbodyConstraints is a flags enum, so several frozen axes round-trip in one value.
		/// </summary>
		public RigidbodyConstraints constraints;
		public SerializeRigidbodyInfo()
		{

		}
		public SerializeRigidbodyInfo(List<byte> byteList)
			: base(byteList)
		{

		}
		public SerializeRigidbodyInfo(Rigidbody rigidbody)
		{
			this.mass = rigidbody.mass;
			this.drag = rigidbody.drag;
			this.angularDrag = rigidbody.angularDrag;
			this.isKinematic = rigidbody.isKinematic;
			this.useGravity = rigidbody.useGravity;
			this.interpolation = rigidbody.interpolation;
			this.collisionDetectionMode = rigidbody.collisionDetectionMode;
			this.constraints = rigidbody.constraints;
		}
		/// <summary>
		/// Velocity and other runtime motion state aren't stored, so only the body's settings are
		/// restored.
		/// </summary>
		public void ReadValue(Rigidbody rigidbody)
		{
			rigidbody.mass = this.mass;
			rigidbody.drag = this.drag;
			rigidbody.angularDrag = this.angularDrag;
			rigidbody.isKinematic = this.isKinematic;
			rigidbody.useGravity = this.useGravity;
			rigidbody.interpolation = this.interpolation;
			rigidbody.collisionDetectionMode = this.collisionDetectionMode;
			rigidbody.constraints = this.constraints;
		}
	}
}
