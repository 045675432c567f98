// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the links to the GameObject, enabled,
// coroutines and Invoke (run by Engine's frame loop).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public override string name
		{
			get { return mGameObject != null ? mGameObject.name : base.name; }
			set { if (mGameObject != null) mGameObject.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		// Engine-side state forgotten by a copy (Instantiate).
		internal virtual void ResetState()
		{
			mAwoken = false;
		}

		// An engine component's first activation (Unity's play on awake).
		internal virtual void OnAwake()
		{
		}

		public bool CompareTag(string aTag)
		{
			return mGameObject.tag == aTag;
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return mGameObject.GetComponent(type);
		}

		public Component[] GetComponents(Type type)
		{
			return mGameObject.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return mGameObject.GetComponentInChildren(type);
		}

		public T GetComponentInChildren<T>()
		{
			return mGameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return mGameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return mGameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			return mGameObject.GetComponentInParent(type);
		}

		public T GetComponentInParent<T>()
		{
			return mGameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			mGameObject.SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			mGameObject.BroadcastMessage(methodName, null, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		internal bool mStarted;
		internal bool mOnEnabled;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				Engine.Refresh(this);
			}
		}

		internal override void ResetState()
		{
			base.ResetState();
			mStarted = mOnEnabled = false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, c => c.mRoutine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, c => c.mMethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.sInvokes.Add(new Engine.Invocation { mOwner = this, mName = methodName, mAt = Time.time + time, mRepeat = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.sInvokes.Add(new Engine.Invocation { mOwner = this, mName = methodName, mAt = Time.time + time, mRepeat = repeatRate });
		}

		public void CancelInvoke()
		{
			Engine.sInvokes.RemoveAll(i => i.mOwner == (object)this);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.sInvokes.RemoveAll(i => i.mOwner == (object)this && i.mName == methodName);
		}

		public bool IsInvoking()
		{
			return Engine.sInvokes.Exists(i => i.mOwner == (object)this);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.sInvokes.Exists(i => i.mOwner == (object)this && i.mName == methodName);
		}
	}
}
