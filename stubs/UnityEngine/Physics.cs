// Plain stand-in for Unity's physics and navigation: a non-kinematic Rigidbody falls under gravity and is moved by
// its velocity each fixed step with its frozen axes held; colliders are their world bounds; two overlapping solid
// colliders are pushed apart along the axis of least overlap (shared by mass, a static, kinematic or frozen side
// does not move) and each loses its speed into the other, with no bounce, friction or spin; trigger and collision
// Enter/Stay/Exit messages go to both objects of an overlapping pair when one has a Rigidbody; queries (Raycast,
// RaycastAll, OverlapSphere, CheckSphere) test those bounds with layer masks. NavMesh: the ground plane y = 0 is
// walkable everywhere and an agent moves nothing itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		Vector3 velocityField;
		public float mass = 1f;
		/// <summary>
		/// Stored but never read: this stub has no rotation or spin, unlike Unity, which damps
		/// angular velocity with it.
		/// </summary>
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public Vector3 velocity { get { return velocityField; } set { velocityField = Hold(value); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		Vector3 Hold(Vector3 v)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			return v;
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				// Velocity changes at once here, so the very next read of velocity already shows
				// the force; Unity applies added forces only at the next physics step.
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 dir = position - explosionPosition;
			float distance = dir.magnitude;
			if (explosionRadius > 0 && distance > explosionRadius) return;
			float falloff = explosionRadius > 0 ? 1f - distance / explosionRadius : 1f;
			Vector3 d = (dir + Vector3.up * upwardsModifier).normalized;
			AddForce(d * explosionForce * falloff, mode);
		}

		internal void Move(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
			transform.position += Hold(velocityField) * dt;
		}

		// Can the solver move this body along the axis?
		internal bool Free(int axis) { return !isKinematic && (constraints & (RigidbodyConstraints)(2 << axis)) == 0; }
	}

	public abstract class Collider : Component
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public abstract Bounds bounds { get; }
		internal virtual bool HasVolume { get { return true; } }

		protected Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = transform.TransformPoint(corner);
				min = Vector3.Min(min, w);
				max = Vector3.Max(max, w);
			}
			Bounds b = new Bounds();
			b.min = min;
			b.max = max;
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public override Bounds bounds { get { return WorldBox(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2)); } }
	}

	// Wheels take part in no contact or query here: the car body's own collider does.
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal override bool HasVolume { get { return false; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		/// <summary>
		/// Gives the collider's own transform, unlike Unity, which returns the transform of the
		/// attached Rigidbody when there is one.
		/// </summary>
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { Rigidbody rb = collider.attachedRigidbody; return rb != null ? rb.transform : collider.transform; } }
	}

	public static class Physics
	{
		static HashSet<long> contacts = new HashSet<long>();
		static Dictionary<long, KeyValuePair<Collider, Collider>> contactPairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		internal static void Reset() { contacts.Clear(); contactPairs.Clear(); }

		static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (!c.destroyed && c is T) yield return (T)c;
			}
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return Live<Collider>().Where(c => c.enabled && c.HasVolume && ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Live<Rigidbody>().ToArray()) rb.Move(dt);

			Collider[] all = Colliders(-1).ToArray();
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ReferenceEquals(ra, null) && ReferenceEquals(rb, null)) continue;
					if (!ReferenceEquals(ra, null) && ReferenceEquals(ra, rb)) continue;
					if (!bounds[i].Intersects(bounds[j])) continue;
					long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
					now.Add(key);
					contactPairs[key] = new KeyValuePair<Collider, Collider>(a, b);
					// A pair of two kinematic bodies still gets OnCollision messages here, which
					// Unity does not send by default.
					Contact(a, b, contacts.Contains(key) ? "Stay" : "Enter");
					if (!a.isTrigger && !b.isTrigger) Separate(i, j, bounds, bodies);
				}
			}
			foreach (long key in contacts)
			{
				if (now.Contains(key)) continue;
				KeyValuePair<Collider, Collider> p = contactPairs[key];
				contactPairs.Remove(key);
				if (p.Key && p.Value && p.Key.gameObject.activeInHierarchy && p.Value.gameObject.activeInHierarchy) Contact(p.Key, p.Value, "Exit");
			}
			contacts = now;
		}

		// Pushes a solid pair apart along the axis of least overlap and takes away the speed each had into the other.
		static void Separate(int i, int j, Bounds[] bounds, Rigidbody[] bodies)
		{
			Bounds a = bounds[i], b = bounds[j];
			int axis = 0;
			float least = float.MaxValue;
			for (int k = 0; k < 3; k++)
			{
				float overlap = Math.Min(a.max[k], b.max[k]) - Math.Max(a.min[k], b.min[k]);
				if (overlap < least) { least = overlap; axis = k; }
			}
			if (least <= 0) return;
			Rigidbody ra = bodies[i], rb = bodies[j];
			bool freeA = !ReferenceEquals(ra, null) && ra.Free(axis), freeB = !ReferenceEquals(rb, null) && rb.Free(axis);
			if (!freeA && !freeB) return;
			float side = a.min[axis] + a.max[axis] < b.min[axis] + b.max[axis] ? -1f : 1f;
			float shareA = !freeA ? 0f : !freeB ? 1f : rb.mass / (ra.mass + rb.mass);
			if (freeA) Push(ra, axis, side * least * shareA, bounds, bodies);
			if (freeB) Push(rb, axis, -side * least * (1f - shareA), bounds, bodies);
		}

		static void Push(Rigidbody body, int axis, float distance, Bounds[] bounds, Rigidbody[] bodies)
		{
			Vector3 delta = new Vector3();
			delta[axis] = distance;
			body.transform.position += delta;
			for (int k = 0; k < bodies.Length; k++)
			{
				if (!ReferenceEquals(bodies[k], body)) continue;
				bounds[k].min += delta;
				bounds[k].max += delta;
			}
			Vector3 v = body.velocity;
			if (v[axis] * distance < 0) v[axis] = 0;
			body.velocity = v;
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Send(a, "OnTrigger" + phase, b);
				Send(b, "OnTrigger" + phase, a);
				return;
			}
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			Send(a, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = vb - va });
			Send(b, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = va - vb });
		}

		static void Send(Collider to, string message, object arg)
		{
			if (!to || !to.gameObject.activeInHierarchy) return;
			List<GameObject> targets = new List<GameObject> { to.gameObject };
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour m = c as MonoBehaviour;
					// Only active and enabled scripts receive the message here, unlike Unity,
					// which also sends collision and trigger messages to disabled MonoBehaviours.
					if (m != null && m.isActiveAndEnabled) Engine.Call(m, message, arg);
				}
		}

		static bool Intersect(Bounds b, Vector3 origin, Vector3 dir, out float distance)
		{
			distance = 0;
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-8f)
				{
					if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			distance = tmin;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				float d;
				if (b.Contains(origin) || !Intersect(b, origin, dir, out d) || d > maxDistance) continue;
				// The normal is just the reversed ray direction, not the face normal Unity
				// reports.
				hits.Add(new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = -dir });
			}
			// Hits are sorted nearest first here, while Unity's RaycastAll gives no order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Colliders(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).magnitude <= radius).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if (Math.Abs(sourcePosition.y) > maxDistance) return false;
			hit.position = new Vector3(sourcePosition.x, 0, sourcePosition.z);
			hit.hit = true;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		Vector3 destinationField;
		public Vector3 destination { get { return destinationField; } set { destinationField = new Vector3(value.x, 0, value.z); } }
		public bool SetDestination(Vector3 target) { destination = target; return true; }
		public Vector3 desiredVelocity
		{
			get
			{
				Vector3 p = transform.position;
				Vector3 d = destinationField - new Vector3(p.x, 0, p.z);
				return d.magnitude <= Math.Max(stoppingDistance, 0.01f) ? Vector3.zero : d.normalized * speed;
			}
		}
	}
}
