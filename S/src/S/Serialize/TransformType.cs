namespace S.Serialize
{
	/// <summary>
	/// The Transform channel of a curve whose type is null; SerializeAnimationCurveInfo.property
	/// holds the number (NewAnimationClip maps each to its Unity property name).
	/// </summary>
	[System.Flags]
	public enum TransformType
	{
		RotationX = 1,
		RotationY = 2,
		RotationZ = 4,
		RotationW = 8,
		PositionX = 16,
		PositionY = 32,
		PositionZ = 64,
		ScaleX = 128,
		ScaleY = 256,
		ScaleZ = 512,
		AngleX = 1024,
		AngleY = 2048,
		AngleZ = 4096
	}
}
