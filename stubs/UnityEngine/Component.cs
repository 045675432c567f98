// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the links to the GameObject, enabled,
// coroutines and Invoke (run by Engine's frame loop).
using System;
using System.Collections;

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

		/// <summary>
		/// Only the generic form is here; Unity's Component also has GetComponent(Type) and
		/// GetComponent(string).
		/// </summary>
		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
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

	/// <summary>
	/// Unlike Unity's MonoBehaviour, this one has no Invoke, CancelInvoke, StopCoroutine, or
	/// StartCoroutine taking a method name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, c => true);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.sInvokes.Add(new Engine.Invocation { mOwner = this, mName = methodName, mAt = Time.time + time, mRepeat = repeatRate });
		}
	}
}
