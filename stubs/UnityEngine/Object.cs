// Stand-in for Unity's Object: names, Instantiate (clones a GameObject with its components and children),
// Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType, and destroyed objects equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		internal bool mDestroyed;
		internal int mId = ++sNextId;
		string mName = "";

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		internal virtual Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.mId = ++sNextId;
			o.mDestroyed = false;
			return o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && !this);
		}

		public override int GetHashCode()
		{
			return mId;
		}

		// --- creation and destruction

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Clone(original, position, rotation, null);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
				Engine.sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go)
				go.transform.root.gameObject.mKeep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed)
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

	// How Unity copies an object: engine components keep all their state, scripts copy their serialized fields.
	public static partial class Engine
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is Component oc ? oc.gameObject : original as GameObject;
			if (srcGo == null)
			{
				// A plain Object is copied field by field, private and unserialized state
				// included. Unity's Instantiate of a non-GameObject asset such as a
				// ScriptableObject copies only its serialized fields.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject go = CloneTree(srcGo, parent, map, made);
			go.name = srcGo.name + "(Clone)";
			if (position.HasValue)
				go.transform.position = position.Value;
			if (rotation.HasValue)
				go.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is MonoBehaviour)
					CopyFields(kv.Key, kv.Value, map);
			foreach (Component c in made)
				Refresh(c);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.mActive = src.mActive;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform st = src.transform, t = go.transform;
			if (parent != null)
				t.SetParent(parent, false);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed)
					continue;
				Component n;
				if (c is MonoBehaviour)
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
					((Behaviour)n).mEnabled = ((Behaviour)c).mEnabled;
				}
				else
				{
					n = (Component)c.ShallowCopy();
					n.ResetState();
				}
				n.mGameObject = go;
				go.mComponents.Add(n);
				map[c] = n;
				made.Add(n);
			}
			foreach (Transform child in st.mChildren.ToArray())
				CloneTree(child.gameObject, t, map, made);
			return go;
		}

		// Serialized fields of a script: public or [SerializeField], not [NonSerialized]; references into the copied
		// hierarchy point to the copies.
		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a)
			{
				Array na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++)
					na.SetValue(CopyValue(na.GetValue(i), map), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l)
					nl.Add(CopyValue(e, map));
				return nl;
			}
			// Any other value is returned as is, including an instance of a serializable class, so
			// the clone shares that object with the original. Unity serializes such class values
			// and gives the clone its own copy.
			return v;
		}
	}
}
