// Not part of Unity: the frame loop that Unity runs (Awake/OnEnable/Start/Update/FixedUpdate/LateUpdate/OnGUI,
// coroutines, Invoke, destroys, level loads) and the extras for the host and tests (scenes, Frame, Reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal sealed class Invocation
		{
			public MonoBehaviour mOwner;
			public string mName;
			public float mAt;
			public float mRepeat;
		}

		internal static List<GameObject> sObjects = new List<GameObject>();
		internal static List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static List<Invocation> sInvokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static List<KeyValuePair<string, Action>> sScenes = new List<KeyValuePair<string, Action>>();
		internal static string sPendingLevel;
		internal static int sFixedSteps;
		static float sFixedAccum;
		static Dictionary<(Type, string, bool), MethodInfo> sMethods = new Dictionary<(Type, string, bool), MethodInfo>();

		// Seconds of game time that one frame lasts (before timeScale).
		public static float FrameStep = 0.02f;

		// Exceptions thrown by the scripts' callbacks (Unity logs them and goes on; so does this loop).
		public static List<Exception> Exceptions = new List<Exception>();

		public static void RegisterScene(string name, Action build)
		{
			sScenes.RemoveAll(s => s.Key == name);
			sScenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void Frame()
		{
			Time.BeginFrame(FrameStep);
			Input.BeginFrame();
			RunStarts();
			sFixedAccum += Time.deltaTime;
			// At most 10 fixed steps run in one frame here, and whatever time is left stays in
			// sFixedAccum for later frames, whereas Unity bounds the catch-up by clamping the
			// frame's time to Time.maximumDeltaTime.
			for (int i = 0; i < 10 && sFixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; i++)
			{
				sFixedAccum -= Time.fixedDeltaTime;
				sFixedSteps++;
				Time.sInFixed = true;
				foreach (MonoBehaviour b in Running())
					Call(b, "FixedUpdate", null);
				Physics.Step(Time.fixedDeltaTime);
				Time.sInFixed = false;
				RunCoroutines(c => c.mWait is WaitForFixedUpdate && sFixedSteps > c.mFixedStep);
			}
			RunStarts();
			foreach (MonoBehaviour b in Running())
				Call(b, "Update", null);
			RunInvokes();
			RunCoroutines(ReadyInUpdate);
			foreach (MonoBehaviour b in Running())
				Call(b, "LateUpdate", null);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Running())
				Call(b, "OnGUI", null);
			GUI.EndFrame();
			RunCoroutines(c => c.mWait is WaitForEndOfFrame);
			RunDestroys();
			if (sPendingLevel != null)
			{
				string level = sPendingLevel;
				sPendingLevel = null;
				LoadLevelNow(level);
			}
		}

		// Input for the next frame, as a device would give it (forwarded to Input's Feed* methods).
		public static void TouchDown(int fingerId, Vector2 position)
		{
			Input.FeedTouchDown(fingerId, position);
		}

		public static void TouchMove(int fingerId, Vector2 position)
		{
			Input.FeedTouchMove(fingerId, position);
		}

		public static void TouchUp(int fingerId, Vector2 position)
		{
			Input.FeedTouchUp(fingerId, position);
		}

		public static void Key(KeyCode key, bool down)
		{
			Input.FeedKey(key, down);
		}

		public static void Button(string name, bool down)
		{
			Input.FeedButton(name, down);
		}

		public static void TypeText(string text)
		{
			Input.FeedText(text);
		}

		// What OnGUI drew in the last frame.
		public static IReadOnlyList<GUIDraw> GuiLog
		{
			get { return GUI.LastFrame; }
		}

		// Drops every object, time, input, scene and the level state (for tests).
		public static void Reset()
		{
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents)
					c.mDestroyed = true;
			}
			sObjects.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sDestroyQueue.Clear();
			sScenes.Clear();
			sPendingLevel = null;
			sFixedSteps = 0;
			sFixedAccum = 0f;
			Exceptions.Clear();
			FrameStep = 0.02f;
			Time.ResetAll();
			Application.ResetAll();
			Input.ResetAll();
			GUI.ResetAll();
			Physics.ResetAll();
			Resources.ResetAll();
			sResources.Clear();
			PlayerPrefs.ResetAll();
			QualitySettings.vSyncCount = 1;
			QualitySettings.SetQualityLevel(2, false);
		}

		// --- objects

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> l = new List<GameObject>(sObjects.Count);
			foreach (GameObject go in sObjects)
				if (!go.mDestroyed && !go.transform.root.gameObject.mAsset)
					l.Add(go);
			return l;
		}

		// The scripts that get Update this frame: awake, enabled, on an active object, started.
		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.mComponents)
					if (c is MonoBehaviour b && b.mOnEnabled && b.mStarted && !b.mDestroyed)
						l.Add(b);
			return l;
		}

		static void RunStarts()
		{
			for (bool more = true; more;)
			{
				more = false;
				foreach (GameObject go in SceneObjects())
					foreach (Component c in go.mComponents.ToArray())
						if (c is MonoBehaviour b && b.mOnEnabled && !b.mStarted && !b.mDestroyed)
						{
							b.mStarted = more = true;
							if (CallResult(b, "Start", null) is IEnumerator e)
								StartCoroutine(b, e);
						}
			}
		}

		// Awake, OnEnable and OnDisable follow the component's enabled flag and its object's active state; an engine
		// component gets its OnAwake (play on awake) the first time its object is active.
		internal static void Refresh(Component c)
		{
			if (c.mDestroyed || c.mGameObject == null)
				return;
			bool active = c.mGameObject.activeInHierarchy && !c.mGameObject.transform.root.gameObject.mAsset;
			if (active && !c.mAwoken)
			{
				c.mAwoken = true;
				if (c is MonoBehaviour)
					Call((MonoBehaviour)c, "Awake", null);
				else
					c.OnAwake();
			}
			if (!(c is MonoBehaviour b))
				return;
			bool on = active && b.mEnabled && !b.mDestroyed;
			if (on && !b.mOnEnabled)
			{
				b.mOnEnabled = true;
				Call(b, "OnEnable", null);
			}
			else if (!on && b.mOnEnabled)
			{
				b.mOnEnabled = false;
				Call(b, "OnDisable", null);
				if (!b.mGameObject.activeInHierarchy)
					StopCoroutines(b, x => true);
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				Refresh(c);
			foreach (Transform child in go.transform.mChildren.ToArray())
				RefreshTree(child.gameObject);
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = sDestroyQueue.FindAll(d => d.Value <= Time.time);
			sDestroyQueue.RemoveAll(d => d.Value <= Time.time);
			foreach (KeyValuePair<Object, float> d in due)
				DestroyNow(d.Key);
		}

		/// <summary>
		/// A Transform passed here is ignored without any message, whereas Unity refuses to destroy
		/// a Transform and logs an error asking for its GameObject to be destroyed instead.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (!o)
				return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.mChildren.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				if (go.transform.mParent != null)
					go.transform.mParent.mChildren.Remove(go.transform);
				go.transform.mDestroyed = true;
				go.mDestroyed = true;
				sObjects.Remove(go);
			}
			else if (o is Component c && !(o is Transform))
			{
				if (c is MonoBehaviour b)
				{
					if (b.mOnEnabled)
					{
						b.mOnEnabled = false;
						Call(b, "OnDisable", null);
					}
					if (b.mAwoken)
						Call(b, "OnDestroy", null);
					StopCoroutines(b, x => true);
					sInvokes.RemoveAll(i => ReferenceEquals(i.mOwner, b));
				}
				c.mGameObject.mComponents.Remove(c);
				c.mDestroyed = true;
			}
			else if (!(o is Transform))
				o.mDestroyed = true;
		}

		// --- messages by reflection

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			(Type, string, bool) key = (type, name, withArg);
			if (sMethods.TryGetValue(key, out MethodInfo found))
				return found;
			MethodInfo none = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == (withArg ? 1 : 0))
					{
						found = m;
						break;
					}
					if (n <= 1 && none == null)
						none = m;
				}
			found = found ?? none;
			sMethods[key] = found;
			return found;
		}

		static object CallResult(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, arg != null);
			if (m == null)
				return null;
			return Invoke(b, m, arg);
		}

		static object Invoke(object target, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException ? e.InnerException : e;
				Exceptions.Add(inner);
				Debug.LogException(inner);
				return null;
			}
		}

		internal static bool Call(Behaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, arg != null);
			if (m == null)
				return false;
			Invoke(b, m, arg);
			return true;
		}

		// SendMessage: every script of an active object that has the method (enabled or not).
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go || !go.activeInHierarchy)
				return false;
			bool got = false;
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour b && !b.mDestroyed)
					got |= Call(b, name, arg);
			return got;
		}

		// Sends a message to every running script of the scene (OnLevelWasLoaded, OnApplicationQuit, ...).
		internal static void SendAll(string name, object arg)
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.mComponents.ToArray())
					if (c is MonoBehaviour b && b.mOnEnabled && !b.mDestroyed)
						Call(b, name, arg);
		}

		// --- coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { mOwner = owner };
			c.mStack.Push(routine);
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in sCoroutines.FindAll(c => ReferenceEquals(c.mOwner, owner) && which(c)))
			{
				c.mDone = true;
				sCoroutines.Remove(c);
			}
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested.
		static void Advance(Coroutine c)
		{
			while (!c.mDone)
			{
				IEnumerator top = c.mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Exceptions.Add(e);
					Debug.LogException(e);
					c.mStack.Clear();
					c.mDone = true;
					sCoroutines.Remove(c);
					return;
				}
				if (!more)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0)
					{
						c.mDone = true;
						sCoroutines.Remove(c);
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.mStack.Push(nested);
					continue;
				}
				c.mWait = y;
				c.mFrame = Time.frameCount;
				c.mFixedStep = sFixedSteps;
				if (y is WaitForSeconds w)
					c.mUntil = Time.time + w.mSeconds;
				return;
			}
		}

		static bool ReadyInUpdate(Coroutine c)
		{
			if (c.mFrame >= Time.frameCount)
				return false;
			switch (c.mWait)
			{
				case WaitForSeconds w:
					return Time.time >= c.mUntil;
				case WaitForFixedUpdate f:
				case WaitForEndOfFrame e:
					return false;
				case Coroutine other:
					return other.mDone;
				case AsyncOperation op:
					return op.isDone;
				default:
					return true;
			}
		}

		static void RunCoroutines(Predicate<Coroutine> ready)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.mDone && c.mOwner && ready(c))
					Advance(c);
			sCoroutines.RemoveAll(c => c.mDone || !c.mOwner);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in sInvokes.ToArray())
			{
				if (!sInvokes.Contains(i) || i.mAt > Time.time)
					continue;
				if (!i.mOwner)
				{
					sInvokes.Remove(i);
					continue;
				}
				if (i.mRepeat > 0f)
					i.mAt += i.mRepeat;
				else
					sInvokes.Remove(i);
				MethodInfo m = FindMethod(i.mOwner.GetType(), i.mName, false);
				if (m != null)
					Invoke(i.mOwner, m, null);
				else
					Debug.LogError("Trying to Invoke method: " + i.mOwner.GetType().Name + "." + i.mName + " couldn't be called.");
			}
		}

		// --- levels

		static void LoadLevelNow(string name)
		{
			int index = sScenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.mParent == null && !go.mKeep)
					DestroyNow(go);
			bool first = Application.sLevel < 0;
			Application.sLevelName = name;
			Application.sLevel = index;
			sScenes[index].Value();
			if (!first)
				SendAll("OnLevelWasLoaded", index);
		}
	}
}
