// Stand-in for EasyTouch (3.x static API): a hidden component reads Input.touches each frame and raises the
// gesture events. Positions are Unity's (origin bottom-left). A held finger raises On_TouchDown every frame, with
// its movement since the last frame; once it has moved away from its start it is a swipe; a short touch that never
// swiped is a tap. Two held fingers raise On_TouchDown2Fingers and, as they move apart or together, pinches.
using System.Collections.Generic;
using UnityEngine;

public delegate void GestureHandler(Gesture gesture);

public enum SwipeDirection
{
	None,
	Left,
	Right,
	Up,
	Down
}

public class Gesture
{
	public int fingerIndex;
	public int touchCount;
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float actionTime;
	public SwipeDirection swipe;
	public float deltaPinch;
}

public class EasyTouch : MonoBehaviour
{
	// A touch lifted within this time, that never swiped, is a tap.
	const float TAP_TIME = 1f;
	// Pixels a finger must move from where it went down before it swipes.
	const float SWIPE_DISTANCE = 5f;

	class Finger
	{
		public Vector2 start;
		public Vector2 last;
		public float startTime;
		public bool swiping;
		// Part of a two-finger gesture: no one-finger gestures until it is lifted.
		public bool twoFingers;
	}

	static EasyTouch sInstance;
	static bool sTwoFingersEnabled = true;
	static bool sPinchEnabled = true;
	static GestureHandler sTouchDown, sTouchUp, sSimpleTap, sTouchDown2Fingers, sPinchIn, sPinchOut, sPinchEnd;
	static GestureHandler sSwipeStart, sSwipe, sSwipeEnd;

	public static event GestureHandler On_TouchDown { add { Run(); sTouchDown += value; } remove { sTouchDown -= value; } }
	public static event GestureHandler On_TouchUp { add { Run(); sTouchUp += value; } remove { sTouchUp -= value; } }
	public static event GestureHandler On_SimpleTap { add { Run(); sSimpleTap += value; } remove { sSimpleTap -= value; } }
	public static event GestureHandler On_SwipeStart { add { Run(); sSwipeStart += value; } remove { sSwipeStart -= value; } }
	public static event GestureHandler On_Swipe { add { Run(); sSwipe += value; } remove { sSwipe -= value; } }
	public static event GestureHandler On_SwipeEnd { add { Run(); sSwipeEnd += value; } remove { sSwipeEnd -= value; } }
	public static event GestureHandler On_TouchDown2Fingers { add { Run(); sTouchDown2Fingers += value; } remove { sTouchDown2Fingers -= value; } }
	public static event GestureHandler On_PinchIn { add { Run(); sPinchIn += value; } remove { sPinchIn -= value; } }
	public static event GestureHandler On_PinchOut { add { Run(); sPinchOut += value; } remove { sPinchOut -= value; } }
	public static event GestureHandler On_PinchEnd { add { Run(); sPinchEnd += value; } remove { sPinchEnd -= value; } }

	readonly Dictionary<int, Finger> mFingers = new Dictionary<int, Finger>();
	bool mTwoFingers;
	bool mPinching;
	float mPinchDistance;

	public static void SetEnable2FingersGesture(bool enable)
	{
		sTwoFingersEnabled = enable;
	}

	public static void SetEnablePinch(bool enable)
	{
		sPinchEnabled = enable;
	}

	// The hidden object that reads the touches, made on the first subscription (again after a reset).
	static void Run()
	{
		if (sInstance == null)
		{
			GameObject go = new GameObject("EasyTouch");
			DontDestroyOnLoad(go);
			sInstance = go.AddComponent<EasyTouch>();
		}
	}

	void Update()
	{
		Touch[] touches = Input.touches;
		List<Touch> held = new List<Touch>();
		HashSet<int> present = new HashSet<int>();
		foreach (Touch t in touches)
		{
			present.Add(t.fingerId);
			if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				held.Add(t);
		}
		// Fingers that vanished without an end are forgotten.
		foreach (int id in new List<int>(mFingers.Keys))
		{
			if (!present.Contains(id))
				mFingers.Remove(id);
		}

		if (sTwoFingersEnabled && held.Count >= 2)
			TwoFingers(held[0], held[1]);
		else if (mTwoFingers)
			EndTwoFingers();

		foreach (Touch t in touches)
			OneFinger(t, touches.Length);
	}

	void OneFinger(Touch touch, int count)
	{
		Finger f;
		if (!mFingers.TryGetValue(touch.fingerId, out f))
		{
			f = new Finger { start = touch.position, last = touch.position, startTime = Time.time };
			mFingers[touch.fingerId] = f;
		}
		bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
		Gesture g = new Gesture
		{
			fingerIndex = touch.fingerId,
			touchCount = count,
			startPosition = f.start,
			position = touch.position,
			deltaPosition = touch.position - f.last,
			actionTime = Time.time - f.startTime,
			swipe = Direction(touch.position - f.start)
		};
		f.last = touch.position;
		if (ended)
			mFingers.Remove(touch.fingerId);
		if (mTwoFingers)
			f.twoFingers = true;
		if (f.twoFingers)
			return;

		if (!f.swiping && g.swipe != SwipeDirection.None)
		{
			f.swiping = true;
			sSwipeStart?.Invoke(g);
		}
		// A finger that moved in the frame it was lifted still reports that last move.
		if (!ended || g.deltaPosition != Vector2.zero)
		{
			sTouchDown?.Invoke(g);
			if (f.swiping)
				sSwipe?.Invoke(g);
		}
		if (ended)
		{
			sTouchUp?.Invoke(g);
			if (f.swiping)
				sSwipeEnd?.Invoke(g);
			else if (g.actionTime < TAP_TIME)
				sSimpleTap?.Invoke(g);
		}
	}

	void TwoFingers(Touch a, Touch b)
	{
		float distance = Vector2.Distance(a.position, b.position);
		if (!mTwoFingers)
		{
			mTwoFingers = true;
			mPinching = false;
			mPinchDistance = distance;
		}
		Gesture g = new Gesture { touchCount = 2, position = (a.position + b.position) / 2f };
		g.startPosition = g.position;
		sTouchDown2Fingers?.Invoke(g);
		if (sPinchEnabled && distance != mPinchDistance)
		{
			// deltaPinch is how far the fingers moved apart or together this frame, in pixels.
			g.deltaPinch = Mathf.Abs(distance - mPinchDistance);
			mPinching = true;
			if (distance < mPinchDistance)
				sPinchIn?.Invoke(g);
			else
				sPinchOut?.Invoke(g);
		}
		mPinchDistance = distance;
	}

	void EndTwoFingers()
	{
		mTwoFingers = false;
		if (mPinching)
		{
			mPinching = false;
			sPinchEnd?.Invoke(new Gesture { touchCount = 2 });
		}
	}

	static SwipeDirection Direction(Vector2 move)
	{
		if (move.magnitude <= SWIPE_DISTANCE)
			return SwipeDirection.None;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
			return move.x > 0f ? SwipeDirection.Right : SwipeDirection.Left;
		return move.y > 0f ? SwipeDirection.Up : SwipeDirection.Down;
	}
}
