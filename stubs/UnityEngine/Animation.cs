// Stands in for the Unity engine: animation clips keep their curves and settings, Animator and its state callbacks exist as types; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string stringParameter { get; set; }
    }

    /// <summary>Curves set by object path, component type and property; length is the last key time of any curve.</summary>
    public sealed class AnimationClip : Object
    {
        readonly Dictionary<string, AnimationCurve> m_Curves = new Dictionary<string, AnimationCurve>();
        public float frameRate { get; set; } = 60;
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public float length { get { return m_Curves.Values.Select(c => c.keys.Length > 0 ? c.keys[c.keys.Length - 1].time : 0).DefaultIfEmpty().Max(); } }

        /// <summary>A null curve removes the one set for that path, type and property.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + type.FullName + "|" + propertyName;
            if (curve == null) m_Curves.Remove(key); else m_Curves[key] = curve;
        }
    }

    public class Animator : Behaviour { }

    public struct AnimatorStateInfo { }

    /// <summary>Unity calls these as an Animator enters and leaves states; without one, nothing does.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
