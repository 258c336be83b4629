/*
 * Holds a serializable copy of an animation clip (length, frame rate, loop flag, keyframe curves,
 * events and a table of object paths) and samples it in code. BindNewClipInfo turns a template
 * into a runtime copy for one player. That copy gets deep-copied events, curves cloned and bound
 * to the player's GameObject, and its transform channel curves merged through CombineCurve. The
 * caller then drives Update with the clip time and EventCheck to fire events. During a blend,
 * CrossSampling pairs this clip's curves with the next clip's and CrossUpdate mixes them.
 * NewAnimationClip rebuilds a Unity AnimationClip from the stored data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace S.Serialize
{
	[System.Serializable]
	public class SerializeAnimationClipInfo : SerializeBase, System.ICloneable
	{
		/// <summary>
		/// Unity clip this info was read from, set through clipBind; copies made by BindNewClipInfo
		/// don't carry it.
		/// </summary>
		AnimationClip _clipBind;
		public List<SerializeAnimationCurveInfo> curves = new List<SerializeAnimationCurveInfo>();
		/// <summary>
		/// Object paths indexed by each curve's pathID; runtime copies share this same list
		/// instance with their template.
		/// </summary>
		public List<string> pathNameList = new List<string>();
		public List<SerializeAnimationEventInfo> events = new List<SerializeAnimationEventInfo>();
		public float length;
		public float frameRate;
		public bool isLoop;
		public string name;
		public string guid;
		/// <summary>
		/// Player passed to each event on EventCheck; it is set only on copies made by
		/// BindNewClipInfo, so it stays null on templates.
		/// </summary>
		SerializeAnimationPlayer bindPlayer;


		/// <summary>
		/// Maps an event tag to its time and frame; filled by RenewEventsTagTimeDic, which only
		/// BindNewClipInfo calls, so on a template every lookup misses.
		/// </summary>
		Dictionary<string, EventTagTimeInfo> eventTagTimeDic = new Dictionary<string, EventTagTimeInfo>();
		public class EventTagTimeInfo
		{
			public float time;
			public int frame;
			public EventTagTimeInfo(float time, int frame)
			{
				this.time = time;
				this.frame = frame;
			}
		}
		public SerializeAnimationClipInfo()
		{
		}
		public SerializeAnimationClipInfo(AnimationClip aniClip, bool combineCurve = false)
		{
			if (aniClip == null)
			{
				return;
			}
			length = aniClip.length;
			frameRate = aniClip.frameRate;
			// Only WrapMode.Loop counts as looping; PingPong, ClampForever and the other modes
			// read as false.
			isLoop = aniClip.wrapMode == WrapMode.Loop;
			name = aniClip.name;
			clipBind = aniClip;
			if (combineCurve) CombineCurve(false);
		}
		public SerializeAnimationClipInfo(byte[] bytes)
			: base(bytes)
		{
		}
		public SerializeAnimationClipInfo(List<byte> byteList)
			: base(byteList)
		{

		}

		/// <summary>
		/// Collects events whose string parameter is "event &lt;tag&gt;" (split on single spaces)
		/// and stores the tag's time plus frame = floor(time * frameRate), e.g. 0.5 s at 30 fps
		/// gives frame 15; a repeated tag keeps the last event.
		/// </summary>
		void RenewEventsTagTimeDic()
		{
			eventTagTimeDic.Clear();
			for (int i = 0; i < events.Count; i++)
			{
				string[] infos = events[i].stringParameter.Split(' ');
				if (infos[0] == "event")
				{
					if (infos.Length > 1)
					{
						eventTagTimeDic[infos[1]] = new EventTagTimeInfo(events[i].time, Mathf.FloorToInt(events[i].time * frameRate));
					}
				}
			}
			// start and end are added last as fixed bounds, e.g. length 2 at 30 fps gives end
			// frame 60; Add throws if an event already used either tag, so events must not be
			// tagged start or end.
			eventTagTimeDic.Add("start", new EventTagTimeInfo(0, 0));
			eventTagTimeDic.Add("end", new EventTagTimeInfo(length, Mathf.FloorToInt(length * frameRate)));
		}
		/// <summary>
		/// Returns null and logs when the tag is unknown, so callers must check the result.
		/// </summary>
		public EventTagTimeInfo FindTagTimeInfo(string tag)
		{
			EventTagTimeInfo result = null;
			if (!eventTagTimeDic.TryGetValue(tag, out result))
			{
				Debug.Log("找不到标签为" + tag + "的事件! \n eventTagTimeDic.TryGetValue!");
			}
			return result;
		}

		public AnimationClip clipBind
		{
			get
			{
				return _clipBind;
			}
			set
			{
				_clipBind = value;

			}
		}
		/// <summary>
		/// Builds a runtime copy for one player: scalar fields and pathNameList are shared, events
		/// are deep-copied through CopyInfo, and each curve is cloned with a binding on the
		/// player's GameObject.
		/// </summary>
		public SerializeAnimationClipInfo BindNewClipInfo(SerializeAnimationPlayer aniPlayer)
		{
			SerializeAnimationClipInfo c = new SerializeAnimationClipInfo();
			c.bindPlayer = aniPlayer;
			c.frameRate = frameRate;
			c.length = length;
			c.isLoop = isLoop;
			c.pathNameList = this.pathNameList;
			c.name = this.name;
			foreach (var eventInfo in events)
			{
				SerializeAnimationEventInfo newEventInfo = new SerializeAnimationEventInfo();
				newEventInfo.CopyInfo(eventInfo);
				c.events.Add(newEventInfo);
			}
			// The tag table is built after the events are copied, since it reads the copy's events
			// and frameRate.
			c.RenewEventsTagTimeDic();
			c.guid = this.guid;
			for (int i = 0; i < curves.Count; i++)
			{
				// The template curve must point at this clip before cloning because
				// BindNewCurveInfo resolves its path through clip.pathNameList; the clone keeps
				// this clip reference.
				curves[i].SetAnimaBind(this);
				c.curves.Add(curves[i].BindNewCurveInfo(aniPlayer.gameObject));
			}
			// Merges the copy's transform channel curves per object, which Update relies on to
			// write a whole pose at once.
			c.CombineCurve(false);

			return c;
		}

		BindingFlags bindingFlags
		{
			get
			{
				return BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			}
		}

		/// <summary>
		/// Fires every event whose time has been reached: at or after it when speed is positive, at
		/// or before it otherwise. E.g. time 0.6 and speed 1 fires events at 0.2 and 0.5 but not at
		/// 0.8; returns true if any fired.
		/// </summary>
		public bool EventCheck(float time, float speed)
		{
			bool eventExcute = false;
			int count = events.Count;
			for (int i = 0; i < count; i++)
			{
				// A speed of 0 takes the reverse branch.
				bool b = speed > 0 ? time >= events[i].time : time <= events[i].time;
				if (b)
				{
					events[i].Execute(bindPlayer);
					eventExcute = true;
				}
			}
			return eventExcute;
		}
		public void ResetEvent()
		{
			for (int i = 0; i < events.Count; i++)
			{
				events[i].Reset();
			}
		}
		/// <summary>
		/// Samples each curve at timer and writes the result: transform results set position, euler
		/// angles and scale together, other values go through SetValue.
		/// </summary>
		public void Update(float timer)
		{
			//调用曲线Update
			for (int i = 0; i < curves.Count; i++)
			{
				SerializeAnimationCurveInfo curveInfo = curves[i];
				SerializeAnimationCurveInfo.UpdateInfo info = curves[i].Update(timer);
				if (info != null)
				{
					if (info.type == SerializeRealTimeAnimationCurveBind.ValueType.Transform)
					{
						curveInfo.SetTransformInfo(info.p, info.e, info.s);
					}
					else if (info.type == SerializeRealTimeAnimationCurveBind.ValueType.Sprite)
					{
						continue;//精灵动画由曲线Item处理
					}
					else
					{
						curveInfo.SetValue(info.value);
					}

				}
			}
		}
		/// <summary>
		/// Blends the pairs from CrossSampling: curve1 (this clip) is sampled at timer +
		/// crossTimer, curve2 (next clip) at crossTimer. The result is written through curve1's
		/// binding, or curve2's when curve1 is null. crossRate is clamped to [0, 1]; e.g. 0 in
		/// info1 and 8 in info2 at crossRate 0.25 writes 2.
		/// </summary>
		public void CrossUpdate(float timer, List<CrossInfo> crossInfoList, float crossRate, float crossTimer)
		{
			crossRate = Mathf.Clamp(crossRate, 0f, 1f);
			for (int i = 0; i < crossInfoList.Count; i++)
			{
				SerializeAnimationCurveInfo curve1 = crossInfoList[i].curve1;
				SerializeAnimationCurveInfo curve2 = crossInfoList[i].curve2;
				SerializeAnimationCurveInfo.UpdateInfo info1 = null, info2 = null;
				if (curve1 != null)
				{
					info1 = curve1.Update(timer + crossTimer);
				}
				if (curve2 != null)
				{
					info2 = curve2.Update(crossTimer);
				}
				SerializeAnimationCurveInfo curve = curve1;
				if (curve == null)
				{
					curve = curve2;
				}
				// When only this clip animates the property, the object's live state fills the
				// missing side. For transforms info1 becomes the live pose and info2 the sampled
				// one; for other values info2 is the live value. The cast needs GetValue to return
				// a boxed float.
				if (info1 != null && info2 == null)
				{
					if (info1.type == SerializeRealTimeAnimationCurveBind.ValueType.Transform)
					{
						info2 = new SerializeAnimationCurveInfo.UpdateInfo(info1.p, info1.e, info1.s);
						info1.p = curve.myCurveBind.transform.localPosition;
						info1.e = curve.myCurveBind.transform.localEulerAngles;
						info1.s = curve.myCurveBind.transform.localScale;
					}
					else if (info1.type == SerializeRealTimeAnimationCurveBind.ValueType.Other)
					{
						object value = curve1.GetValue();
						if (value != null)
						{
							info2 = new SerializeAnimationCurveInfo.UpdateInfo(info1.type, (float)value);
						}
					}
				}
				else if (info1 == null && info2 != null)
				{
					// When only the next clip animates the property, info1 becomes the object's
					// live pose or value, so at crossRate 0 the output is the current state.
					if (info2.type == SerializeRealTimeAnimationCurveBind.ValueType.Transform)
					{
						info1 = new SerializeAnimationCurveInfo.UpdateInfo(curve2.myCurveBind.transform.localPosition, curve2.myCurveBind.transform.localEulerAngles, curve2.myCurveBind.transform.localScale);
					}
					else if (info2.type == SerializeRealTimeAnimationCurveBind.ValueType.Other)
					{
						object value = curve2.GetValue();
						if (value != null)
						{
							info1 = new SerializeAnimationCurveInfo.UpdateInfo(info2.type, (float)value);
						}
					}
				}
				// Both sides must have the same type; mixed pairs or Sprite pairs are left
				// untouched.
				if (info1 != null && info2 != null)
				{

					if (info1.type == SerializeRealTimeAnimationCurveBind.ValueType.Transform && info2.type == SerializeRealTimeAnimationCurveBind.ValueType.Transform)
					{
						info1.p = Vector3.Lerp(info1.p, info2.p, crossRate);
						info1.e = Vector3.Lerp(info1.e, info2.e, crossRate);
						info1.s = Vector3.Lerp(info1.s, info2.s, crossRate);
						curve.SetTransformInfo(info1.p, info1.e, info1.s);
					}
					else if (info1.type == SerializeRealTimeAnimationCurveBind.ValueType.Other && info2.type == SerializeRealTimeAnimationCurveBind.ValueType.Other)
					{

						info1.value = Mathf.Lerp(info1.value, info2.value, crossRate);
						curve.SetValue(info1.value);
					}
				}
			}
		}
		public class CrossInfo
		{
			public SerializeAnimationCurveInfo curve1;
			public SerializeAnimationCurveInfo curve2;
			public CrossInfo(SerializeAnimationCurveInfo curve1, SerializeAnimationCurveInfo curve2)
			{
				this.curve1 = curve1;
				this.curve2 = curve2;
			}
		}
		/// <summary>
		/// Pairs curves from this clip and nextClip that target the same object path and value
		/// type, keyed by path name plus valueType. Within this clip the first curve per key wins;
		/// from nextClip a later curve with the same key replaces curve2. Unmatched curves get a
		/// null partner, which CrossUpdate fills from the live object.
		/// </summary>
		public List<CrossInfo> CrossSampling(float timer, SerializeAnimationClipInfo nextClip, float crossTimer)
		{
			List<CrossInfo> sameCurveList = new List<CrossInfo>();
			Dictionary<string, CrossInfo> sameCurveDic = new Dictionary<string, CrossInfo>();


			for (int i = 0; i < this.curves.Count; i++)
			{
				SerializeAnimationCurveInfo curveInfo = this.curves[i];
				// curveInfo.clip and myCurveBind must be set, as they are on curves of copies from
				// BindNewClipInfo.
				string str = curveInfo.clip.pathNameList[curveInfo.pathID] + curveInfo.myCurveBind.valueType;
				CrossInfo info = null;
				if (!sameCurveDic.TryGetValue(str, out info))
				{
					sameCurveDic.Add(str, new CrossInfo(curveInfo, null));
				}
			}

			for (int i = 0; i < nextClip.curves.Count; i++)
			{
				SerializeAnimationCurveInfo curveInfo = nextClip.curves[i];
				string str = curveInfo.clip.pathNameList[curveInfo.pathID] + curveInfo.myCurveBind.valueType;
				CrossInfo info = null;
				if (!sameCurveDic.TryGetValue(str, out info))
				{
					sameCurveDic.Add(str, new CrossInfo(null, curveInfo));
				}
				else
				{
					info.curve2 = curveInfo;
				}
			}
			foreach (var item in sameCurveDic.Values)
			{
				sameCurveList.Add(item);
			}
			return sameCurveList;
		}
		/// <summary>
		/// Groups transform curves (type null) by pathID. The first curve for each path becomes the
		/// carrier, gets a fresh trsInfo, and registers every same-path curve, itself included,
		/// under the TransformType parsed from its property. The list is replaced by the carriers
		/// plus all other curves, in first-seen order; e.g. three position curves on path 0
		/// collapse to one entry.
		/// </summary>
		public void CombineCurve(bool setBind = false)
		{
			Dictionary<int, SerializeAnimationCurveInfo> trsCurveDic = new Dictionary<int, SerializeAnimationCurveInfo>();
			List<SerializeAnimationCurveInfo> rebuildCurves = new List<SerializeAnimationCurveInfo>();
			for (int i = 0; i < curves.Count; i++)
			{
				SerializeAnimationCurveInfo curveInfo = curves[i];
				SerializeAnimationCurveInfo cInfo = null;
				// setBind also points each curve's clip back at this info before grouping.
				if (setBind)
				{
					curveInfo.SetAnimaBind(this);
				}
				if (curveInfo.type == null)
				{
					if (!trsCurveDic.TryGetValue(curveInfo.pathID, out cInfo))
					{
						cInfo = curveInfo;
						curveInfo.trsInfo = new SerializeTransformInfo();
						trsCurveDic.Add(curveInfo.pathID, curveInfo);
						rebuildCurves.Add(curveInfo);
					}
					int pValue = -1;
					// A property that isn't an integer is not registered in any slot.
					if (int.TryParse(curveInfo.property, out pValue))
					{
						TransformType trsType = (TransformType)pValue;
						cInfo.AddCurve(trsType, curveInfo);
					}

				}
				else
				{
					rebuildCurves.Add(curveInfo);
				}
			}
			curves.Clear();
			curves = rebuildCurves;
		}
		/// <summary>
		/// Rebuilds a Unity AnimationClip: events are recreated, curves with a null type are
		/// written to Transform, and numeric property codes are mapped to Unity property names by
		/// the switch below; any other property string is used as is.
		/// </summary>
		public AnimationClip NewAnimationClip()
		{
			AnimationClip clip = new AnimationClip();
			clip.frameRate = frameRate;
			if (isLoop)
			{
				clip.wrapMode = WrapMode.Loop;
			}
			else
			{
				clip.wrapMode = WrapMode.Default;
			}
			AnimationEvent[] aniEvents = new AnimationEvent[events.Count];
			for (int i = 0; i < aniEvents.Length; i++)
			{
				aniEvents[i] = events[i].NewAnimationEvent();
			}
			clip.events = aniEvents;
			for (int i = 0; i < curves.Count; i++)
			{
				string path = pathNameList[curves[i].pathID];
				System.Type type = curves[i].type;
				if (type == null) type = typeof(Transform);
				string property = curves[i].property;
				switch (property)
				{
					case "1":
						property = "m_LocalRotation.x";
						break;
					case "2":
						property = "m_LocalRotation.y";
						break;
					case "4":
						property = "m_LocalRotation.z";
						break;
					case "8":
						property = "m_LocalRotation.w";
						break;
					case "16":
						property = "m_LocalPosition.x";
						break;
					case "32":
						property = "m_LocalPosition.y";
						break;
					case "64":
						property = "m_LocalPosition.z";
						break;
					case "128":
						property = "m_LocalScale.x";
						break;
					case "256":
						property = "m_LocalScale.y";
						break;
					case "512":
						property = "m_LocalScale.z";
						break;
					case "1024":
						property = "localEulerAnglesRaw.x";
						break;
					case "2048":
						property = "localEulerAnglesRaw.y";
						break;
					case "4096":
						property = "localEulerAnglesRaw.z";
						break;
				}
				clip.SetCurve(path, type, property, curves[i].NewAnimationCurve());
			}
			return clip;
		}
		/// <summary>
		/// Shallow copy: curves, events and pathNameList are the same list instances as in the
		/// original.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
