// Stand-in for Unity's audio: AudioClip holds real sample data; AudioSource keeps its state (playing, clip,
// volume, pitch, ...) and stops by itself when a non-looping clip has played through; Microphone gives a
// silent clip. Nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] mData;
		int mChannels, mFrequency;

		// A blank placeholder clip (Resources.Load of a sound): one second of silence.
		internal AudioClip()
		{
			mChannels = 1;
			mFrequency = 44100;
			mData = new float[44100];
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, mChannels = channels, mFrequency = frequency, mData = new float[lengthSamples * channels] };
		}

		internal override Object ShallowCopy()
		{
			AudioClip c = (AudioClip)base.ShallowCopy();
			c.mData = (float[])mData.Clone();
			return c;
		}

		public int samples
		{
			get { return mData.Length / mChannels; }
		}

		public int channels
		{
			get { return mChannels; }
		}

		public int frequency
		{
			get { return mFrequency; }
		}

		public float length
		{
			get { return (float)samples / mFrequency; }
		}

		public bool isReadyToPlay
		{
			get { return true; }
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Copy(mData, offsetSamples * mChannels, data, 0, Math.Min(data.Length, mData.Length - offsetSamples * mChannels));
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		float mStartedAt = -1f;

		// Clips given to PlayOneShot, for the host and tests to see.
		public List<AudioClip> OneShots = new List<AudioClip>();

		internal override Object ShallowCopy()
		{
			AudioSource a = (AudioSource)base.ShallowCopy();
			a.OneShots = new List<AudioClip>();
			a.mStartedAt = -1f;
			return a;
		}

		internal override void OnAwake()
		{
			if (playOnAwake && clip != null && enabled)
				Play();
		}

		public bool isPlaying
		{
			get
			{
				if (mStartedAt < 0f)
					return false;
				if (!loop && (clip == null || (Time.time - mStartedAt) * Mathf.Abs(pitch) >= clip.length))
					mStartedAt = -1f;
				return mStartedAt >= 0f;
			}
		}

		public void Play()
		{
			mStartedAt = Time.time;
		}

		public void Stop()
		{
			mStartedAt = -1f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			OneShots.Add(clip);
		}
	}

	public static class Microphone
	{
		static AudioClip sClip;
		static float sUntil;

		public static string[] devices
		{
			get { return new[] { "Built-in Microphone" }; }
		}

		// A silent clip of the asked length, "recording" for that many seconds of game time unless it loops.
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			sClip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			sUntil = loop ? float.MaxValue : Time.time + lengthSec;
			return sClip;
		}

		public static void End(string deviceName)
		{
			sClip = null;
		}

		public static bool IsRecording(string deviceName)
		{
			if (sClip != null && Time.time >= sUntil)
				sClip = null;
			return sClip != null;
		}
	}
}
