// Stand-in for Unity's ParticleSystem and legacy Animation (Animation, AnimationState, AnimationClip): they keep
// their state (playing, emission, clip, speed, wrap mode) with time measured in game time; nothing is drawn. The
// clips hold no curves: the pose an Animation puts its bones in is the one they had when it first played.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 5f;
		public bool enableEmission = true;
		public float startLifetime = 5f;
		float mStartedAt = -1f;

		internal override void OnAwake()
		{
			if (playOnAwake)
				Play();
		}

		public bool isPlaying
		{
			get
			{
				if (mStartedAt >= 0f && !loop && Time.time - mStartedAt >= duration + startLifetime)
					mStartedAt = -1f;
				return mStartedAt >= 0f;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			mStartedAt = Time.time;
			if (withChildren)
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					if (p != this)
						p.mStartedAt = Time.time;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			mStartedAt = -1f;
			if (withChildren)
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					p.mStartedAt = -1f;
		}
	}

	public class AnimationClip : Object
	{
		public WrapMode wrapMode;

		// Not settable in Unity (it comes from the imported file); the host sets it for the clips it makes.
		public float length = 1f;
	}

	public class AnimationState
	{
		internal float mStartedAt = -1f;
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public int layer;
		public WrapMode wrapMode;
		public bool enabled;

		public float length
		{
			get { return clip.length; }
		}

		public float time
		{
			get { return enabled ? (Time.time - mStartedAt) * speed : 0f; }
			set { mStartedAt = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		// Playing until a clip that does not repeat or clamp has run through.
		internal bool Playing(WrapMode animationWrap)
		{
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : animationWrap != WrapMode.Default ? animationWrap : clip.wrapMode;
			if (enabled && (w == WrapMode.Once || w == WrapMode.Default) && Mathf.Abs(time) >= length)
				enabled = false;
			return enabled;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> mStates = new List<AnimationState>();
		// The bones (the transforms under the animation) and their local pose, taken at the first play.
		List<(Transform bone, Vector3 position, Quaternion rotation)> mPose;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		internal override Object ShallowCopy()
		{
			Animation a = (Animation)base.ShallowCopy();
			a.mStates = mStates.ConvertAll(s => new AnimationState { clip = s.clip, name = s.name, speed = s.speed, wrapMode = s.wrapMode, layer = s.layer });
			a.mPose = null;
			return a;
		}

		internal override void OnAwake()
		{
			if (playAutomatically && clip != null)
				Play();
		}

		public AnimationState this[string name]
		{
			get { return mStates.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return mStates.ToArray().GetEnumerator();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			mStates.RemoveAll(s => s.name == newName);
			mStates.Add(new AnimationState { clip = clip, name = newName });
		}

		public bool isPlaying
		{
			get { return mStates.Exists(s => s.Playing(wrapMode)); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.Playing(wrapMode);
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			foreach (AnimationState o in mStates)
				if (o != s && o.layer == s.layer)
					o.enabled = false;
			s.enabled = true;
			s.time = 0f;
			Pose();
			return true;
		}

		// A play samples the clip: the bones still under the animation go back to their pose (a ragdoll's, once
		// the animation drives it again), unless the animation is disabled.
		void Pose()
		{
			if (mPose == null)
			{
				mPose = new List<(Transform, Vector3, Quaternion)>();
				foreach (Transform t in GetComponentsInChildren<Transform>(true))
					if (t != transform)
						mPose.Add((t, t.localPosition, t.localRotation));
			}
			else if (enabled)
			{
				foreach ((Transform bone, Vector3 position, Quaternion rotation) in mPose)
					if (bone && bone.IsChildOf(transform))
					{
						bone.localPosition = position;
						bone.localRotation = rotation;
					}
			}
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in mStates)
				s.enabled = false;
		}
	}
}
