/*
 * Stores one animated property as serializable keyframes, together with where it applies (path
 * index, component type, property name), and evaluates it at runtime. BindNewCurveInfo clones a
 * template curve and attaches a live binding on a GameObject; SetAnimaBind must have been called
 * first so the path can be resolved. For transform curves (type null), one carrier curve gathers
 * the per-axis curves through AddCurve, and Update turns them into a whole local pose. Sprite
 * curves swap in sprites from a shared cache, and all other curves evaluate to one float.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace S.Serialize
{
	public class SerializeAnimationCurveInfo : SerializeBase,ICloneable
	{
		public List<SerializeKeyframeInfo> keys = new List<SerializeKeyframeInfo>();
		public SerializeAnimationCurveInfo()
		{

		}
		/// <summary>
		/// pathID indexes the owning clip's pathNameList; a null type marks a transform channel
		/// whose property is a numeric TransformType code.
		/// </summary>
		public SerializeAnimationCurveInfo(AnimationCurve curve, int pathID, Type type, string property)
		{
			if (curve == null)
			{
				Debug.Log(curve);
			}
			foreach (Keyframe f in curve.keys)
			{
				keys.Add(new SerializeKeyframeInfo(f));
			}
			this.pathID = pathID;
			this.type = type;
			this.property = property;
		}
		public SerializeAnimationCurveInfo(AnimationCurve curve)
		{
			foreach (Keyframe f in curve.keys)
			{
				keys.Add(new SerializeKeyframeInfo(f));
			}
		}
		public SerializeAnimationCurveInfo(List<byte> byteList)
			: base(byteList)
		{

		}
		/// <summary>
		/// Result of one Update: either a full local pose (p position, e euler angles, s scale)
		/// tagged Transform, or a single float with the binding's value type.
		/// </summary>
		public class UpdateInfo
		{
			public SerializeRealTimeAnimationCurveBind.ValueType type;
			public Vector3 p;
			public Vector3 e;
			public Vector3 s;
			public float value;
			public UpdateInfo(SerializeRealTimeAnimationCurveBind.ValueType type, float value)
			{
				this.value = value;
				this.type = type;
			}
			public UpdateInfo(Vector3 p, Vector3 e, Vector3 s)
			{
				this.p = p;
				this.e = e;
				this.s = s;
				this.type = SerializeRealTimeAnimationCurveBind.ValueType.Transform;
			}
		}
		/// <summary>
		/// Sprites cached by key path and shared by every curve instance; BindNewCurveInfo loads
		/// each path once, and a null sprite is cached too, so that path isn't loaded again.
		/// </summary>
		public static Dictionary<string, Sprite> sptDic = new Dictionary<string, Sprite>();
		public void DebugLog()
		{
			Debug.Log(_px + "," + _py + "," + _pz + "\n" + _rx + "," + _ry + "," + _rz + "," + _rw + "\n" + _sx + "," + _sy + "," + _sz);
		}
		public void SetTransformInfo(Vector3 p, Vector3 e, Vector3 s)
		{
			// Does nothing when unbound or when the binding has no transform; SetValue and
			// GetValue have no such check and need myCurveBind set.
			if (myCurveBind != null && myCurveBind.transform != null)
			{
				myCurveBind.transform.localPosition = p;
				myCurveBind.transform.localEulerAngles = e;
				myCurveBind.transform.localScale = s;
			}
		}
		public void SetValue(object value)
		{
			myCurveBind.SetValue(value);
		}
		public object GetValue()
		{
			return myCurveBind.GetValue();
		}
		public float Evaluate(float time)
		{
			return animationCurve.Evaluate(time);
		}
		public SerializeRealTimeAnimationCurveBind myCurveBind { get; private set; }
		/// <summary>
		/// MemberwiseClone shares keys, the cached AnimationCurve and the axis slots with the
		/// template; only the binding is new. clip must already be set through SetAnimaBind.
		/// </summary>
		public SerializeAnimationCurveInfo BindNewCurveInfo(GameObject gameObject)
		{
			SerializeAnimationCurveInfo cInfo = Clone() as SerializeAnimationCurveInfo;
			cInfo.myCurveBind = new SerializeRealTimeAnimationCurveBind(gameObject, type, clip.pathNameList[pathID], property);
			cInfo.lastSptKeyIndex = int.MinValue;
			// Preloads every key's sprite so Update only needs cache lookups.
			if (cInfo.sptMode)
			{
				for (int i = 0; i < cInfo.keys.Count; i++)
				{
					SerializeKeyframeInfo info = cInfo.keys[i];
					if (!sptDic.ContainsKey(info.path))
					{
						Sprite spt = ResManager.GetSprite(info.path);
						sptDic.Add(info.path, spt);
					}
				}

			}
			return cInfo;
		}
		int lastSptKeyIndex { get; set; }
		/// <summary>
		/// Returns null in sprite mode and when a transform curve has no transform; callers skip
		/// null results.
		/// </summary>
		public UpdateInfo Update(float timer)
		{
			if (sptMode)
			{
				// Scans backwards for the last key at or before timer, e.g. keys at 0, 0.2 and 0.4
				// with timer 0.3 pick 0.2; before the first key nothing is set.
				for (int i = keys.Count - 1; i >= 0; i--)
				{
					if (keys[i].time <= timer)
					{
						Sprite spt = null;
						if (sptDic.TryGetValue(keys[i].path, out spt))
						{
							myCurveBind.SetValue(spt);
						}
						break;
					}
				}
			}
			else
			{
				if (type == null)
				{
					if (myCurveBind.transform != null)
					{
						// Starts from the live local pose so axes without a curve keep their
						// current values.
						Vector3 p = myCurveBind.transform.localPosition;
						Quaternion r = myCurveBind.transform.localRotation;
						Vector3 s = myCurveBind.transform.localScale;
						// Quaternion components are overwritten one by one without normalizing,
						// then converted to euler angles.
						if (_rx != null)
						{
							r.x = _rx.Evaluate(timer);
						}
						if (_ry != null)
						{
							r.y = _ry.Evaluate(timer);
						}
						if (_rz != null)
						{
							r.z = _rz.Evaluate(timer);
						}
						if (_rw != null)
						{
							r.w = _rw.Evaluate(timer);
						}
						Vector3 e = r.eulerAngles;
						if (_px != null)
						{
							p.x = _px.Evaluate(timer);
						}
						if (_py != null)
						{
							p.y = _py.Evaluate(timer);
						}
						if (_pz != null)
						{
							p.z = _pz.Evaluate(timer);
						}
						if (_sx != null)
						{
							s.x = _sx.Evaluate(timer);
						}
						if (_sy != null)
						{
							s.y = _sy.Evaluate(timer);
						}
						if (_sz != null)
						{
							s.z = _sz.Evaluate(timer);
						}

						if (_sx != null)
						{
							s.x = _sx.Evaluate(timer);
						}
						if (_sy != null)
						{
							s.y = _sy.Evaluate(timer);
						}
						if (_sz != null)
						{
							s.z = _sz.Evaluate(timer);
						}
						// Euler curves are applied after the rotation conversion, so they override
						// rotation curves on the same axis.
						if (_ex != null)
						{
							e.x = _ex.Evaluate(timer);
						}
						if (_ey != null)
						{
							e.y = _ey.Evaluate(timer);
						}
						if (_ez != null)
						{
							e.z = _ez.Evaluate(timer);
						}
						return new UpdateInfo(p, e, s);
					}
				}
				else
				{
					// Uses the cached curve built from keys; changes to keys after its first use
					// aren't seen.
					float value = animationCurve.Evaluate(timer);
					return new UpdateInfo(myCurveBind.valueType, value);
				}
			}
			return null;
		}
		SerializeTransformInfo _trsInfo;
		public SerializeTransformInfo trsInfo
		{
			get { return _trsInfo; }
			set { _trsInfo = value; }
		}
		/// <summary>
		/// Owning clip info, used to turn pathID into a path name.
		/// </summary>
		public SerializeAnimationClipInfo clip { get; private set; }
		public int pathID;
		public Type type;
		public string property;
		public bool sptMode;
		public void SetAnimaBind(SerializeAnimationClipInfo clip)
		{
			this.clip = clip;
		}
		/// <summary>
		/// Replaces all keys of curve with copies of the stored keyframes, in order.
		/// </summary>
		public void ReadValue(AnimationCurve curve)
		{
			Keyframe[] ks = new Keyframe[keys.Count];
			for (int i = 0; i < keys.Count; i++)
			{
				keys[i].ReadValue(ref ks[i]);
			}
			curve.keys = ks;
		}
		public AnimationCurve NewAnimationCurve()
		{
			AnimationCurve curve = new AnimationCurve();
			ReadValue(curve);

			return curve;
		}
		SerializeAnimationCurveInfo _px, _py, _pz, _rx, _ry, _rz, _rw, _sx, _sy, _sz, _ex, _ey, _ez;
		/// <summary>
		/// Stores curveInfo in the slot for trsType, replacing any earlier one; values outside the
		/// listed cases are ignored.
		/// </summary>
		public void AddCurve(TransformType trsType, SerializeAnimationCurveInfo curveInfo)
		{
			switch (trsType)
			{
				case TransformType.RotationX:
					this._rx = curveInfo;
					break;
				case TransformType.RotationY:
					this._ry = curveInfo;
					break;
				case TransformType.RotationZ:
					this._rz = curveInfo;
					break;
				case TransformType.RotationW:
					this._rw = curveInfo;
					break;
				case TransformType.PositionX:
					this._px = curveInfo;
					break;
				case TransformType.PositionY:
					this._py = curveInfo;
					break;
				case TransformType.PositionZ:
					this._pz = curveInfo;
					break;
				case TransformType.ScaleX:
					this._sx = curveInfo;
					break;
				case TransformType.ScaleY:
					this._sy = curveInfo;
					break;
				case TransformType.ScaleZ:
					this._sz = curveInfo;
					break;
				case TransformType.AngleX:
					this._ex = curveInfo;
					break;
				case TransformType.AngleY:
					this._ey = curveInfo;
					break;
				case TransformType.AngleZ:
					this._ez = curveInfo;
					break;
			}
		}


		public object Clone()
		{
			return MemberwiseClone();
		}
		AnimationCurve _animationCurve;
		/// <summary>
		/// Built from keys on first read and cached; assigning replaces the cache.
		/// </summary>
		public AnimationCurve animationCurve
		{
			get
			{
				if (_animationCurve == null)
				{
					_animationCurve = NewAnimationCurve();
				}
				return _animationCurve;
			}
			set { _animationCurve = value; }
		}
	}
}
