// Stand-in for the project's modified UIToolkit library: UIAnimation, a tween of one property of a sprite
// or text that UI advances each frame over the engine's time, and the Easing functions the code uses.
using System;
using System.Collections;
using UnityEngine;

public class UIAnimation
{
	public UIObject sprite;
	// plays back to the start once it reaches the end
	public bool autoreverse;
	public event Action<UIAnimation> onMove;
	public event Action<UIAnimation> onComplete;

	float mDuration, mElapsed;
	bool mReversing, mRunning = true;
	Func<float, float> mEase;
	Action<float> mApply;

	// aApply gets the eased progress, 0 at the start and 1 at the end
	internal UIAnimation(UIObject aSprite, float aDuration, Func<float, float> aEase, Action<float> aApply)
	{
		sprite = aSprite;
		mDuration = aDuration;
		mEase = aEase;
		mApply = aApply;
		UI.sAnimations.Add(this);
	}

	internal bool running
	{
		get { return mRunning; }
	}

	// for a coroutine to yield on: ends with the animation
	public IEnumerator chain()
	{
		while (mRunning)
			yield return null;
	}

	internal void stop()
	{
		mRunning = false;
		UI.sAnimations.Remove(this);
	}

	internal void step(float dt)
	{
		if (!sprite.alive)
		{
			stop();
			return;
		}
		mElapsed += dt;
		float p = mDuration > 0f ? Mathf.Clamp01(mElapsed / mDuration) : 1f;
		mApply(mEase(mReversing ? 1f - p : p));
		onMove?.Invoke(this);
		if (p < 1f)
			return;
		if (autoreverse && !mReversing)
		{
			mReversing = true;
			mElapsed = 0f;
			return;
		}
		stop();
		onComplete?.Invoke(this);
	}
}

namespace Easing
{
	public static class Linear
	{
		public static float easeIn(float t)
		{
			return t;
		}

		public static float easeOut(float t)
		{
			return t;
		}

		public static float easeInOut(float t)
		{
			return t;
		}
	}

	public static class Sinusoidal
	{
		public static float easeOut(float t)
		{
			return Mathf.Sin(t * Mathf.PI / 2f);
		}
	}

	public static class Quartic
	{
		public static float easeOut(float t)
		{
			float u = 1f - t;
			return 1f - u * u * u * u;
		}
	}

	public static class Exponential
	{
		public static float easeOut(float t)
		{
			return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
		}
	}

	public static class Bounce
	{
		static float bounceOut(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		public static float easeInOut(float t)
		{
			return t < 0.5f ? (1f - bounceOut(1f - 2f * t)) / 2f : (1f + bounceOut(2f * t - 1f)) / 2f;
		}
	}
}
