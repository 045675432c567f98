// Stand-in for Unity's physics: colliders taken as a sphere or an axis-aligned box around their transform;
// Raycast, Linecast, OverlapSphere over them; Rigidbody moved by velocity and gravity in the fixed step, stopped
// by solid colliders, with OnCollisionEnter/Exit and OnTriggerEnter/Exit sent to both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public struct LayerMask
	{
		/// <summary>
		/// A fixed table of layer names. Unity's NameToLayer reads the layer names set in the
		/// project, so any layer named there but not in this table gives -1 here.
		/// </summary>
		static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UILayer" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(sNames, layerName);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}
	}

	/// <summary>
	/// Sent to OnCollisionEnter/Exit as an empty object. Unity's Collision carries the other
	/// collider, contact points and relative velocity.
	/// </summary>
	public class Collision
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		// The shape in world space: a sphere (radius in half.x) or a box (half extents).
		internal virtual bool Shape(out Vector3 center, out Vector3 half)
		{
			center = transform.position;
			half = transform.lossyScale * 0.5f;
			return false;
		}

		public Vector3 ClosestPoint(Vector3 p)
		{
			if (Shape(out Vector3 c, out Vector3 h))
			{
				Vector3 d = p - c;
				return d.magnitude <= h.x ? p : c + d.normalized * h.x;
			}
			return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool Shape(out Vector3 c, out Vector3 half)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			half = Vector3.one * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool Shape(out Vector3 c, out Vector3 half)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
			return false;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override bool Shape(out Vector3 c, out Vector3 half)
		{
			return CapsuleShape(transform, center, radius, height, out c, out half);
		}

		// A capsule (also the character controller's) taken as the box around it.
		internal static bool CapsuleShape(Transform t, Vector3 center, float radius, float height, out Vector3 c, out Vector3 half)
		{
			c = t.TransformPoint(center);
			half = Vector3.Scale(new Vector3(radius, Mathf.Max(radius, height * 0.5f), radius), t.lossyScale);
			return false;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public bool detectCollisions = true;

		internal override bool Shape(out Vector3 c, out Vector3 half)
		{
			return CapsuleCollider.CapsuleShape(transform, center, radius, height, out c, out half);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool detectCollisions = true;
		internal bool mSleeping;
		internal List<Collider> mContacts = new List<Collider>();

		internal override Object ShallowCopy()
		{
			Rigidbody r = (Rigidbody)base.ShallowCopy();
			r.mContacts = new List<Collider>();
			return r;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force:
					velocity += force * (dt / mass);
					break;
				case ForceMode.Acceleration:
					velocity += force * dt;
					break;
				case ForceMode.Impulse:
					velocity += force / mass;
					break;
				default:
					velocity += force;
					break;
			}
			mSleeping = false;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			// The position is ignored, so this acts exactly as AddForce. Unity also adds torque
			// when the position lies off the centre of mass.
			AddForce(force, mode);
		}

		// Pushes away from the centre, falling off linearly to nothing at the radius, lifted by upwardsModifier.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius)
				return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 0f ? d / dist : Vector3.up) * explosionForce * scale, mode);
		}

		public void Sleep()
		{
			mSleeping = true;
			velocity = Vector3.zero;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> l = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Component c in go.mComponents)
						if (c is Collider col && col.enabled && !col.mDestroyed)
							l.Add(col);
			return l;
		}

		static float Axis(Vector3 v, int i)
		{
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		// Distance along a normalized direction to the collider's shape, from outside: as in Unity, a ray
		// that starts inside a collider does not detect it.
		internal static bool Cast(Collider col, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			Vector3 normal;
			if (col.Shape(out Vector3 c, out Vector3 h))
			{
				Vector3 oc = origin - c;
				float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - h.x * h.x;
				float disc = b * b - q;
				if (disc < 0f)
					return false;
				t = -b - Mathf.Sqrt(disc);
				if (t < 0f)
					return false;
				normal = (origin + dir * t - c).normalized;
			}
			else
			{
				float tmin = 0f, tmax = float.MaxValue;
				int axis = -1;
				float sign = 0f;
				for (int i = 0; i < 3; i++)
				{
					float o = Axis(origin, i), d = Axis(dir, i), lo = Axis(c, i) - Axis(h, i), hi = Axis(c, i) + Axis(h, i);
					if (Mathf.Abs(d) < 1e-8f)
					{
						if (o < lo || o > hi)
							return false;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					float s = -1f;
					if (t1 > t2)
					{
						float tmp = t1;
						t1 = t2;
						t2 = tmp;
						s = 1f;
					}
					if (t1 > tmin)
					{
						tmin = t1;
						axis = i;
						sign = s;
					}
					tmax = Mathf.Min(tmax, t2);
					if (tmin > tmax)
						return false;
				}
				if (axis < 0)
					return false;
				t = tmin;
				normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			}
			if (t > maxDistance)
				return false;
			hit.collider = col;
			hit.distance = t;
			hit.point = origin + dir * t;
			hit.normal = normal;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			foreach (Collider col in Colliders(layerMask))
				if (Cast(col, origin, dir, maxDistance, out RaycastHit h))
					hits.Add(h);
			// Hits come back sorted nearest first here. Unity's RaycastAll leaves the order of its
			// results undefined.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> l = new List<Collider>();
			foreach (Collider col in Colliders(layerMask))
				if ((col.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
					l.Add(col);
			return l.ToArray();
		}

		// The two shapes overlap or come within the margin of each other.
		static bool Overlap(Collider a, Collider b, float margin)
		{
			bool sa = a.Shape(out Vector3 ca, out Vector3 ha), sb = b.Shape(out Vector3 cb, out Vector3 hb);
			if (sa)
				return (b.ClosestPoint(ca) - ca).magnitude <= ha.x + margin;
			if (sb)
				return (a.ClosestPoint(cb) - cb).magnitude <= hb.x + margin;
			return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x + margin && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y + margin
				&& Mathf.Abs(ca.z - cb.z) <= ha.z + hb.z + margin;
		}

		static List<Collider> Touching(GameObject go, List<Collider> all, float margin)
		{
			List<Collider> own = new List<Collider>(), touching = new List<Collider>();
			foreach (Collider c in go.GetComponentsInChildren<Collider>())
				if (c.enabled)
					own.Add(c);
			foreach (Collider other in all)
				if (!own.Contains(other) && own.Exists(c => Overlap(c, other, margin)))
					touching.Add(other);
			return touching;
		}

		internal static void Step(float dt)
		{
			List<Collider> all = Colliders(AllLayers);
			foreach (GameObject go in Engine.SceneObjects())
			{
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null || !go.activeInHierarchy)
					continue;
				Vector3 start = rb.transform.position;
				if (!rb.isKinematic && !rb.mSleeping)
				{
					if (rb.useGravity)
						rb.velocity += gravity * dt;
					rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
					rb.transform.position = start + rb.velocity * dt;
				}
				Collider self = go.GetComponentInChildren<Collider>();
				bool solid = self != null && !self.isTrigger && rb.detectCollisions;
				if (!rb.isKinematic && solid && Touching(go, all, 0f).Exists(c => !c.isTrigger))
				{
					// back to the last free point of the move, then at rest
					Vector3 end = rb.transform.position;
					float free = 0f, hit = 1f;
					for (int i = 0; i < 10; i++)
					{
						float mid = (free + hit) * 0.5f;
						rb.transform.position = Vector3.Lerp(start, end, mid);
						if (Touching(go, all, 0f).Exists(c => !c.isTrigger))
							hit = mid;
						else
							free = mid;
					}
					rb.transform.position = Vector3.Lerp(start, end, free);
					rb.velocity = Vector3.zero;
				}
				List<Collider> now = rb.detectCollisions ? Touching(go, all, 0.01f) : new List<Collider>();
				foreach (Collider other in now)
					if (!rb.mContacts.Contains(other) && self != null)
						Contact(self, other, "Enter");
				foreach (Collider other in rb.mContacts)
					if (!now.Contains(other) && self != null)
						Contact(self, other, "Exit");
				rb.mContacts = now;
			}
		}

		/// <summary>
		/// Only Enter and Exit phases reach this. Unity also sends OnCollisionStay and
		/// OnTriggerStay on each physics step while a contact lasts, and this stub never does.
		/// </summary>
		static void Contact(Collider self, Collider other, string phase)
		{
			if (!self || !other)
				return;
			if (self.isTrigger || other.isTrigger)
			{
				Engine.Send(self.gameObject, "OnTrigger" + phase, other);
				Engine.Send(other.gameObject, "OnTrigger" + phase, self);
				return;
			}
			Engine.Send(self.gameObject, "OnCollision" + phase, new Collision());
			Engine.Send(other.gameObject, "OnCollision" + phase, new Collision());
		}

		internal static void ResetAll()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
		}
	}
}
