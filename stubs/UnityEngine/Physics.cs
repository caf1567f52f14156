// Stand-in for Unity 4's 3D physics (Collider, BoxCollider, SphereCollider, Rigidbody, Physics, RaycastHit,
// Collision, ContactPoint, LayerMask): world axis-aligned bounds, queries against them, rigidbodies moved by
// velocity and gravity and pushed out of solid colliders, and the trigger/collision messages. No solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Approximates Unity's 3D physics with axis-aligned world boxes. Each collider is reduced to
	/// the box around it, spheres included. Casts and overlaps test those boxes. Each Simulate call
	/// integrates the non-kinematic rigidbodies and slides them axis by axis against solid boxes.
	/// It then compares this step's touching pairs with the last step's to send Enter, Stay and
	/// Exit messages. Unlike Unity, no rigidbody is ever rotated, and there is no angular velocity,
	/// bounce or friction.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	// Layers are the project's fixed table (layer 11 is used by number only).
	public struct LayerMask
	{
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "PlayerOnly", "Platform", "", "PlatformNoPlayer", "BackPlane"
		};

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
		}

		// The layer collision matrix: Player does not collide with PlatformNoPlayer.
		internal static bool Collide(int a, int b)
		{
			return !((a == 8 && b == 12) || (a == 12 && b == 8));
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Unity returns empty bounds for a disabled collider or one on an inactive object.
		public Bounds bounds { get { return Physics.Active(this) ? WorldBounds() : new Bounds(); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body)
						return body;
				}
				return null;
			}
		}

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// World centre of a local point and the world extents of local half-sizes (axis-aligned box of the rotated box).
		internal Bounds Box(Vector3 localCenter, Vector3 localHalf)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			Vector3 c = t.position + r * Vector3.Scale(s, localCenter);
			Vector3 e = new Vector3(Math.Abs(s.x * localHalf.x), Math.Abs(s.y * localHalf.y), Math.Abs(s.z * localHalf.z));
			if (r != Quaternion.identity)
			{
				Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
				e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			}
			return new Bounds(c, e * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds() { return Box(center, size * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Bounds b = Box(center, Vector3.zero);
			b.extents = new Vector3(r, r, r);
			return b;
		}
	}

	public class Rigidbody : Component
	{
		const int sleepSteps = 30;

		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		internal Vector3 velocityValue;
		internal Vector3 pendingAcceleration, pendingVelocityChange;
		internal int stillSteps;

		public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; stillSteps = 0; } }

		// Mass is 1: Force acts as Acceleration and Impulse as VelocityChange. Applied at the next fixed step.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
				pendingAcceleration += force;
			else
				pendingVelocityChange += force;
			stillSteps = 0;
		}

		public void WakeUp() { stillSteps = 0; }
		/// <summary>
		/// Sleeping here is only a count. It turns true after 30 fixed steps with squared speed
		/// under 0.01 since the last velocity set, AddForce or WakeUp. Simulate still moves a
		/// sleeping body, unlike Unity, which stops simulating it until it is woken.
		/// </summary>
		public bool IsSleeping() { return stillSteps >= sleepSteps; }
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Collider collider { get { return hitCollider; } }
		public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
					return body.transform;
				return hitCollider != null ? hitCollider.transform : null;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 pointValue, normalValue;

		public Vector3 point { get { return pointValue; } }
		public Vector3 normal { get { return normalValue; } }
	}

	public class Collision
	{
		internal Collider other;
		internal ContactPoint[] contactPoints;

		public Collider collider { get { return other; } }
		public Rigidbody rigidbody { get { return other.attachedRigidbody; } }
		public Transform transform { get { Rigidbody body = rigidbody; return body != null ? body.transform : other.transform; } }
		public GameObject gameObject { get { Rigidbody body = rigidbody; return body != null ? body.gameObject : other.gameObject; } }
		public ContactPoint[] contacts { get { return contactPoints; } }
	}

	public static class Physics
	{
		const int defaultRaycastLayers = ~(1 << 2);
		const int allLayers = -1;
		const float contactSkin = 0.01f;
		const float tolerance = 1e-4f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> ignoredPairs = new HashSet<long>();
		static Dictionary<long, Pair> triggerPairs = new Dictionary<long, Pair>();
		static Dictionary<long, Pair> collisionPairs = new Dictionary<long, Pair>();

		class Pair
		{
			public Collider a, b;
			public Vector3 point, normal;	// normal points from b towards a
		}

		class Entry
		{
			public Collider collider;
			public Rigidbody body;
			public Bounds bounds;
		}

		// ---- queries (they hit triggers, as in Unity 4; a cast starting inside a collider does not hit it) ----

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, Mathf.Infinity, defaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, distance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in Cast(origin, radius, direction, distance, layerMask))
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius)
		{
			return Cast(ray.origin, radius, ray.direction, Mathf.Infinity, defaultRaycastLayers).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Overlap(position, radius, allLayers).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius)
		{
			return Overlap(position, radius, defaultRaycastLayers).Count > 0;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null)
				return;
			if (ignore)
				ignoredPairs.Add(Key(collider1, collider2));
			else
				ignoredPairs.Remove(Key(collider1, collider2));
		}

		/// <summary>
		/// Unlike Unity, which casts against the true shapes, this casts against each collider's
		/// world box grown by the radius on every side. A SphereCollider is therefore hit at its
		/// bounding box, a sphere cast has square corners, and the normal is always along one world
		/// axis.
		/// </summary>
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return hits;
			Vector3 grow = new Vector3(radius, radius, radius);
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!Active(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Bounds b = c.WorldBounds();
				float t;
				int axis;
				if (!Enter(origin, dir, b.min - grow, b.max + grow, out t, out axis) || t > distance)
					continue;
				RaycastHit hit = new RaycastHit();
				hit.hitCollider = c;
				hit.distance = t;
				hit.normal = Set(Vector3.zero, axis, Get(dir, axis) > 0f ? -1f : 1f);
				hit.point = Clamp(origin + dir * t, b.min, b.max);
				hits.Add(hit);
			}
			return hits;
		}

		// Slab test: distance at which the ray enters the box and the axis of the face it enters by.
		// False when it misses, or when the origin is inside the box.
		static bool Enter(Vector3 origin, Vector3 dir, Vector3 lo, Vector3 hi, out float t, out int axis)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0f;
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float o = Get(origin, i), d = Get(dir, i), l = Get(lo, i), h = Get(hi, i);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < l || o > h)
						return false;
					continue;
				}
				float t1 = (l - o) / d, t2 = (h - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					axis = i;
				}
				if (t2 < far)
					far = t2;
			}
			if (axis < 0 || near > far || near < 0f)
				return false;
			t = near;
			return true;
		}

		// Tests bounding volumes, as Unity 4's OverlapSphere does.
		static List<Collider> Overlap(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Engine.Live<Collider>())
				if (Active(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.WorldBounds().SqrDistance(position) <= radius * radius)
					found.Add(c);
			return found;
		}

		// ---- the fixed step, called by the engine after the FixedUpdate messages ----

		internal static void Simulate(float dt)
		{
			List<Entry> entries = new List<Entry>();
			foreach (Collider c in Engine.Live<Collider>())
				if (Active(c))
					entries.Add(new Entry { collider = c, body = c.attachedRigidbody, bounds = c.WorldBounds() });

			foreach (Rigidbody body in Engine.Live<Rigidbody>())
			{
				if (!body || !body.gameObject.activeInHierarchy || body.isKinematic)
					continue;
				Move(body, Integrate(body, dt), entries);
				if (body.velocity.sqrMagnitude < 0.01f)
					body.stillSteps++;
			}

			Dictionary<long, Pair> triggers = new Dictionary<long, Pair>(), collisions = new Dictionary<long, Pair>();
			for (int i = 0; i < entries.Count; i++)
			{
				Entry a = entries[i];
				if (a.body == null)
					continue;
				for (int j = 0; j < entries.Count; j++)
				{
					Entry b = entries[j];
					if (j == i || (b.body != null && j < i) || ReferenceEquals(a.body, b.body))
						continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					Pair pair = Touch(a, b, trigger ? -tolerance : contactSkin);
					if (pair != null && Eligible(a.collider, a.body, b.collider, b.body, trigger))
						(trigger ? triggers : collisions)[Key(a.collider, b.collider)] = pair;
				}
			}

			Dictionary<long, Pair> lastTriggers = triggerPairs, lastCollisions = collisionPairs;
			triggerPairs = triggers;
			collisionPairs = collisions;
			Report(triggers, lastTriggers, true);
			Report(collisions, lastCollisions, false);
		}

		// Gravity, pending forces and constraints; returns this step's displacement.
		static Vector3 Integrate(Rigidbody body, float dt)
		{
			Vector3 v = body.velocity;
			if (body.useGravity)
				v += gravity * dt;
			v += body.pendingAcceleration * dt + body.pendingVelocityChange;
			body.pendingAcceleration = Vector3.zero;
			body.pendingVelocityChange = Vector3.zero;
			for (int i = 0; i < 3; i++)
				if (Frozen(body, i))
					v = Set(v, i, 0f);
			body.velocityValue = v;
			return v * dt;
		}

		static bool Frozen(Rigidbody body, int axis)
		{
			return (body.constraints & (RigidbodyConstraints)(2 << axis)) != 0;
		}

		// Moves the body one axis at a time (y, x, z), stopping it at the solid colliders it runs into on that axis
		// and removing its velocity into them; then pushes it out of any overlap left (a collider that moved into it)
		// along the axis of least penetration.
		static void Move(Rigidbody body, Vector3 step, List<Entry> entries)
		{
			List<Entry> own = new List<Entry>();
			foreach (Entry e in entries)
				if (ReferenceEquals(e.body, body))
					own.Add(e);
			Vector3 offset = Vector3.zero;
			foreach (int axis in new[] { 1, 0, 2 })
			{
				float d = Get(step, axis);
				if (d == 0f)
					continue;
				offset += Shift(own, Set(Vector3.zero, axis, d));
				foreach (Entry e in own)
					foreach (Entry o in entries)
					{
						if (!Overlap(e.bounds, o.bounds) || !Blocks(body, e, o))
							continue;
						float depth = d > 0f ? Get(e.bounds.max, axis) - Get(o.bounds.min, axis) : Get(o.bounds.max, axis) - Get(e.bounds.min, axis);
						if (depth > Math.Abs(d) + tolerance)
							continue;
						offset += Shift(own, Set(Vector3.zero, axis, d > 0f ? -depth : depth));
						if (Get(body.velocity, axis) * d > 0f)
							body.velocityValue = Set(body.velocityValue, axis, 0f);
					}
			}
			for (int pass = 0; pass < 4; pass++)
			{
				bool pushed = false;
				foreach (Entry e in own)
					foreach (Entry o in entries)
					{
						if (!Overlap(e.bounds, o.bounds) || !Blocks(body, e, o))
							continue;
						Vector3 push = PushOut(body, e.bounds, o.bounds);
						if (push == Vector3.zero)
							continue;
						offset += Shift(own, push);
						Vector3 n = push.normalized;
						float into = Vector3.Dot(body.velocity, n);
						if (into < 0f)
							body.velocityValue -= n * into;
						pushed = true;
					}
				if (!pushed)
					break;
			}
			if (offset.x != 0f || offset.y != 0f || offset.z != 0f)
				body.transform.position += offset;
		}

		static Vector3 Shift(List<Entry> own, Vector3 by)
		{
			foreach (Entry e in own)
				e.bounds.center += by;
			return by;
		}

		static bool Blocks(Rigidbody body, Entry mine, Entry other)
		{
			return !mine.collider.isTrigger && !other.collider.isTrigger && !ReferenceEquals(other.body, body) && Eligible(mine.collider, body, other.collider, other.body, false);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++)
				if (Math.Min(Get(a.max, i), Get(b.max, i)) - Math.Max(Get(a.min, i), Get(b.min, i)) <= tolerance)
					return false;
			return true;
		}

		static Vector3 PushOut(Rigidbody body, Bounds mine, Bounds other)
		{
			int best = -1;
			float bestDepth = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Frozen(body, i))
					continue;
				float depth = Get(mine.center, i) < Get(other.center, i) ? Get(other.min, i) - Get(mine.max, i) : Get(other.max, i) - Get(mine.min, i);
				if (best < 0 || Math.Abs(depth) < Math.Abs(bestDepth))
				{
					best = i;
					bestDepth = depth;
				}
			}
			return best < 0 ? Vector3.zero : Set(Vector3.zero, best, bestDepth);
		}

		// Overlap beyond the tolerance (triggers) or touch within the skin (solid contacts); the normal points from b to a.
		static Pair Touch(Entry a, Entry b, float skin)
		{
			Vector3 alo = a.bounds.min, ahi = a.bounds.max, blo = b.bounds.min, bhi = b.bounds.max;
			int axis = 0;
			float least = float.PositiveInfinity;
			Vector3 point = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float from = Math.Max(Get(alo, i), Get(blo, i)), to = Math.Min(Get(ahi, i), Get(bhi, i));
				float overlap = to - from;
				if (overlap < -skin)
					return null;
				if (overlap < least)
				{
					least = overlap;
					axis = i;
				}
				point = Set(point, i, (from + to) * 0.5f);
			}
			float sign = Get(a.bounds.center, axis) >= Get(b.bounds.center, axis) ? 1f : -1f;
			return new Pair { a = a.collider, b = b.collider, point = point, normal = Set(Vector3.zero, axis, sign) };
		}

		// Unity's rule: triggers need a rigidbody on either side, solid contacts a non-kinematic one.
		static bool Eligible(Collider a, Rigidbody ra, Collider b, Rigidbody rb, bool trigger)
		{
			if (!LayerMask.Collide(a.gameObject.layer, b.gameObject.layer) || ignoredPairs.Contains(Key(a, b)))
				return false;
			if (trigger)
				return ra != null || rb != null;
			return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
		}

		// Enter for new pairs, Stay for lasting ones, Exit for pairs that separated while both colliders are still
		// live and enabled (as in Unity, disabling or destroying a collider sends no Exit).
		static void Report(Dictionary<long, Pair> now, Dictionary<long, Pair> before, bool trigger)
		{
			string kind = trigger ? "OnTrigger" : "OnCollision";
			foreach (KeyValuePair<long, Pair> entry in now)
				Notify(entry.Value, kind + (before.ContainsKey(entry.Key) ? "Stay" : "Enter"), trigger, true);
			foreach (KeyValuePair<long, Pair> entry in before)
			{
				Pair p = entry.Value;
				if (now.ContainsKey(entry.Key) || !Active(p.a) || !Active(p.b) || (p.a.isTrigger || p.b.isTrigger) != trigger || !Eligible(p.a, p.a.attachedRigidbody, p.b, p.b.attachedRigidbody, trigger))
					continue;
				Notify(p, kind + "Exit", trigger, false);
			}
		}

		static void Notify(Pair p, string message, bool trigger, bool touching)
		{
			Deliver(p.a, message, trigger ? (object)p.b : Hit(p.b, p, 1f, touching));
			Deliver(p.b, message, trigger ? (object)p.a : Hit(p.a, p, -1f, touching));
		}

		static Collision Hit(Collider other, Pair p, float sign, bool touching)
		{
			// Unity gives contact points on the real shapes. This stub gives one point at the
			// centre of the two boxes' overlap, with a world-axis normal, and no points on Exit.
			ContactPoint[] contacts = touching ? new[] { new ContactPoint { pointValue = p.point, normalValue = sign > 0f ? p.normal : Vector3.zero - p.normal } } : new ContactPoint[0];
			return new Collision { other = other, contactPoints = contacts };
		}

		// To the collider's object and, when different, to its rigidbody's object.
		static void Deliver(Collider receiver, string message, object arg)
		{
			if (!receiver)
				return;
			GameObject go = receiver.gameObject;
			Rigidbody body = receiver.attachedRigidbody;
			if (go)
				Engine.SendMessage(go, message, arg);
			if (body && body.gameObject != go)
				Engine.SendMessage(body.gameObject, message, arg);
		}

		// ---- helpers ----

		internal static bool Active(Collider c)
		{
			return c && c.enabled && c.gameObject.activeInHierarchy;
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static Vector3 Set(Vector3 v, int i, float value)
		{
			if (i == 0)
				v.x = value;
			else if (i == 1)
				v.y = value;
			else
				v.z = value;
			return v;
		}

		static Vector3 Clamp(Vector3 v, Vector3 lo, Vector3 hi)
		{
			return new Vector3(Mathf.Clamp(v.x, lo.x, hi.x), Mathf.Clamp(v.y, lo.y, hi.y), Mathf.Clamp(v.z, lo.z, hi.z));
		}
	}
}
