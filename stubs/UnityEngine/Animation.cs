// Stand-in for the Unity engine's Animation, AnimationState and AnimationClip: plain data holders.
// Nothing advances a state's time: it stays as Play or the scripts set it, and nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	[Serializable]
	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float length, time, speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;

		AnimationState() { }
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; length = clip != null ? clip.length : 0f; wrapMode = clip != null ? clip.wrapMode : WrapMode.Default; }

		// A state plays while enabled, and for a clip that does not repeat, until its time reaches its length.
		internal bool playing { get { return enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.RemoveAll(s => s.name == newName);
			m_states.Add(new AnimationState(clip, newName));
		}

		public bool isPlaying { get { return m_states.Exists(s => s.playing); } }

		// Plays the default clip (adding its state if the clip was only assigned).
		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Starts the named state from time 0 and stops the others, as Unity's PlayMode.StopSameLayer.
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (AnimationState s in m_states) if (s != state) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			state.time = 0f;
			return true;
		}

		public void Sample() { }
	}
}
