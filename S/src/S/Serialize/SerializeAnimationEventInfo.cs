/*
 * Stores an animation event's string parameter and time, and fires the event at most once through
 * SerializeAnimationPlayer until Reset clears the lock.
 */
namespace S.Serialize
{
	using UnityEngine;
	
	[System.Serializable]
	public class SerializeAnimationEventInfo:SerializeBase
	{
		public string stringParameter;
		public float time;
		/// <summary>
		/// This field is private, so the reflective serializer in SerializeBase skips it, and a
		/// loaded event always starts unlocked.
		/// </summary>
		bool lockState=false;
		public SerializeAnimationEventInfo()
		{

		}
		public SerializeAnimationEventInfo(AnimationEvent aniEvent)
		{
			stringParameter=aniEvent.stringParameter;
			time=aniEvent.time;
		}
		public void CopyInfo(SerializeAnimationEventInfo ase)
		{
			stringParameter=ase.stringParameter;
			time=ase.time;
			lockState=ase.lockState;
		}
		public void Execute(SerializeAnimationPlayer aniPlayer)
		{
			if(lockState)
			{
				return ;
			}
			aniPlayer.Code(stringParameter);
			lockState=true;
		}	
		public void Reset()
		{
			lockState=false;
		}
		public AnimationEvent NewAnimationEvent()
		{
			return new AnimationEvent(){stringParameter=stringParameter,time=time};
		}		
		
	}
}
