// Stand-in for UFPS's vp_Timer: callbacks run after a delay (game time), by a hidden object's Update.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
	public delegate void Callback();

	// Callers only ever pass null for it here.
	public class Handle
	{
	}

	class Entry
	{
		public float Due;
		public Callback Callback;
	}

	static vp_Timer s_Runner;
	readonly List<Entry> m_Entries = new List<Entry>();

	public static void In(float aDelay, Callback aCallback, Handle aHandle = null)
	{
		if (s_Runner == null)
		{
			GameObject lObject = new GameObject("vp_Timers");
			DontDestroyOnLoad(lObject);
			s_Runner = lObject.AddComponent<vp_Timer>();
		}
		s_Runner.m_Entries.Add(new Entry { Due = Time.time + aDelay, Callback = aCallback });
	}

	// Drops the pending timers whose callback is the method of that name.
	public static void CancelAll(string aMethodName)
	{
		if (s_Runner != null)
		{
			s_Runner.m_Entries.RemoveAll(e => e.Callback.Method.Name == aMethodName);
		}
	}

	void Update()
	{
		foreach (Entry e in m_Entries.ToArray())
		{
			if (Time.time >= e.Due && m_Entries.Remove(e))
			{
				e.Callback();
			}
		}
	}
}
