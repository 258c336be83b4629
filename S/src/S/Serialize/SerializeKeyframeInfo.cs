/*
 * Holds one keyframe's time, value and tangents plus a path, and converts to and from Keyframe.
 */
namespace S.Serialize
{
	using UnityEngine;
	public class SerializeKeyframeInfo:SerializeBase
	{
		public string path;
		public float inTangent;
		public float outTangent;
		public float time;
		public float value;
		public SerializeKeyframeInfo()
		{}
		public SerializeKeyframeInfo(string path,float time)
		{
			this.path=path;
			this.time=time;
		}
		/// <summary>
		/// path is not part of a Keyframe, so it stays null here.
		/// </summary>
		public SerializeKeyframeInfo(Keyframe key)
		{
			inTangent=key.inTangent;
			outTangent=key.outTangent;
			time=key.time;
			value=key.value;
		}
		/// <summary>
		/// Keyframe is a struct, so it is taken by ref; without ref, the writes would land on a
		/// copy.
		/// </summary>
		public void ReadValue(ref Keyframe key)
		{
			key.inTangent=inTangent;
			key.outTangent=outTangent;
			key.time=time;
			key.value=value;
		}
	}
}
