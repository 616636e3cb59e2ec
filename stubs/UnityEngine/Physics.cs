// Stand-in for the engine: physics with simple shapes. Boxes are boxes aligned with the world axes,
// spheres are spheres, capsules (and character controllers) are segments with a radius.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct Ray
	{
		Vector3 _origin;
		Vector3 _direction;

		public Vector3 origin { get { return _origin; } set { _origin = value; } }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	/// <summary>A collider's shape in the world: a core (a point, a box or a segment) grown by a radius.</summary>
	internal struct Shape
	{
		public const int Point = 0, Box = 1, Segment = 2;
		public int kind;
		public Vector3 a, b;
		public float radius;

		/// <summary>The point of the core nearest to p.</summary>
		public Vector3 Closest(Vector3 p)
		{
			if (kind == Point)
				return a;
			if (kind == Box)
				return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
			Vector3 d = b - a;
			float len2 = Vector3.Dot(d, d);
			float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, d) / len2) : 0f;
			return a + d * t;
		}

		public Vector3 Center { get { return kind == Point ? a : (a + b) * 0.5f; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
						return r;
				}
				return null;
			}
		}

		internal virtual Shape WorldShape()
		{
			Shape s = new Shape();
			s.a = transform.position;
			return s;
		}

		/// <summary>The largest scale of the transform along its axes.</summary>
		internal float MaxScale(Vector3 localCenter)
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(localCenter);
			float x = (t.TransformPoint(localCenter + Vector3.right) - c).magnitude;
			float y = (t.TransformPoint(localCenter + Vector3.up) - c).magnitude;
			float z = (t.TransformPoint(localCenter + Vector3.forward) - c).magnitude;
			return Mathf.Max(x, Mathf.Max(y, z));
		}

		internal bool Live { get { return enabled && !destroyed && !gameObject.destroyed; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Shape WorldShape()
		{
			Bounds w = new Bounds(center, size).ToWorld(transform);
			Shape s = new Shape();
			s.kind = Shape.Box;
			s.a = w.min;
			s.b = w.max;
			return s;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape WorldShape()
		{
			Shape s = new Shape();
			s.kind = Shape.Point;
			s.a = transform.TransformPoint(center);
			s.radius = radius * MaxScale(center);
			return s;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		internal override Shape WorldShape() { return Capsule(this, center, radius, height, direction); }

		internal static Shape Capsule(Collider c, Vector3 center, float radius, float height, int direction)
		{
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float half = Mathf.Max(0f, height * 0.5f - radius);
			Shape s = new Shape();
			s.kind = Shape.Segment;
			s.a = c.transform.TransformPoint(center - axis * half);
			s.b = c.transform.TransformPoint(center + axis * half);
			s.radius = radius * c.MaxScale(center);
			return s;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque) { angularVelocity += Change(torque, ForceMode.Force); }

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Impulse: return f / mass;
				case ForceMode.VelocityChange: return f;
				case ForceMode.Acceleration: return f * Time.deltaTime;
				default: return f / mass * Time.deltaTime;
			}
		}
	}

	public class CharacterController : Collider
	{
		public float height = 2f;
		public float radius = 0.5f;
		public Vector3 center;
		/// <summary>True when the last Move touched something below.</summary>
		public bool isGrounded { get; private set; }
		/// <summary>The velocity of the last Move.</summary>
		public Vector3 velocity { get; private set; }

		internal override Shape WorldShape() { return CapsuleCollider.Capsule(this, center, radius, height, 1); }

		/// <summary>Moves by motion, swept in steps no longer than the radius and pushed out of solid
		/// colliders after each: first the motion but its downward part, then the downward part, which
		/// ends at the first contact below. With no collider below, the ground is the plane y = 0.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			List<Collider> all = Physics.LiveColliders();
			Vector3 down = new Vector3(0f, Mathf.Min(motion.y, 0f), 0f);
			CollisionFlags flags = Sweep(motion - down, all, false) | Sweep(down, all, true);
			if ((flags & CollisionFlags.Below) == 0 && OnPlane())
			{
				Shape s = WorldShape();
				transform.position += new Vector3(0f, s.radius - Mathf.Min(s.a.y, s.b.y), 0f);
				flags |= CollisionFlags.Below;
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}

		CollisionFlags Sweep(Vector3 motion, List<Collider> all, bool toContact)
		{
			CollisionFlags flags = CollisionFlags.None;
			int steps = (int)Mathf.Ceil(motion.magnitude / Mathf.Max(WorldShape().radius, 0.01f));
			for (int i = 0; i < steps; i++)
			{
				transform.position += motion / steps;
				flags |= Physics.PushOut(this, null, all);
				if (toContact && ((flags & CollisionFlags.Below) != 0 || OnPlane()))
					break;
			}
			return flags;
		}

		/// <summary>True when the bottom has reached the plane y = 0 with no solid collider below.</summary>
		bool OnPlane()
		{
			Shape s = WorldShape();
			return Mathf.Min(s.a.y, s.b.y) - s.radius <= 0f && !Physics.SolidBelow(this, s.Center);
		}
	}

	public class Joint : Component
	{
	}

	public class HingeJoint : Joint
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add((collider1, collider2));
			ignored.Add((collider2, collider1));
		}

		static bool Ignored(Collider a, Collider b) { return ignored.Contains((a, b)); }

		internal static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.Live)
					list.Add(c);
			}
			return list;
		}

		/// <summary>The closest points of two shapes' cores (alternating projection, exact for
		/// boxes, points and near enough for segments).</summary>
		static void ClosestPoints(Shape s, Shape t, out Vector3 p, out Vector3 q)
		{
			q = t.Closest(s.Center);
			p = s.Closest(q);
			for (int i = 0; i < 6; i++)
			{
				q = t.Closest(p);
				p = s.Closest(q);
			}
		}

		static bool Overlap(Shape s, Shape t)
		{
			Vector3 p, q;
			ClosestPoints(s, t, out p, out q);
			float r = s.radius + t.radius;
			return (p - q).sqrMagnitude <= r * r;
		}

		/// <summary>The shortest move of s that takes it out of t (zero when apart).</summary>
		static Vector3 Separation(Shape s, Shape t)
		{
			Vector3 p, q;
			ClosestPoints(s, t, out p, out q);
			float r = s.radius + t.radius;
			Vector3 d = p - q;
			float dist = d.magnitude;
			if (dist > 1e-5f)
				return dist < r ? d / dist * (r - dist) : Vector3.zero;
			if (t.kind == Shape.Box)
			{
				// The core is inside the box: out through the nearest face.
				float[] push = { t.b.x - p.x, p.x - t.a.x, t.b.y - p.y, p.y - t.a.y, t.b.z - p.z, p.z - t.a.z };
				Vector3[] dirs = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
				int best = 0;
				for (int i = 1; i < 6; i++)
					if (push[i] < push[best])
						best = i;
				return dirs[best] * (push[best] + r);
			}
			return Vector3.up * r;
		}

		static bool InTree(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
				if (t == root)
					return true;
			return false;
		}

		/// <summary>Pushes the mover (a controller or a body's collider) out of the solid colliders it
		/// overlaps, and reports on which sides it touched them. Bodies lose the velocity into the surface.</summary>
		internal static CollisionFlags PushOut(Collider mover, Rigidbody rb, List<Collider> all)
		{
			CollisionFlags flags = CollisionFlags.None;
			if (all == null)
				all = LiveColliders();
			Transform root = rb != null ? rb.transform : mover.transform;
			for (int pass = 0; pass < 3; pass++)
			{
				foreach (Collider c in all)
				{
					if (c.isTrigger || InTree(c.transform, root) || Ignored(mover, c))
						continue;
					Vector3 push = Separation(mover.WorldShape(), c.WorldShape());
					if (push == Vector3.zero)
						continue;
					root.position += push;
					Vector3 n = push.normalized;
					if (n.y > 0.7f)
						flags |= CollisionFlags.Below;
					else if (n.y < -0.7f)
						flags |= CollisionFlags.Above;
					else
						flags |= CollisionFlags.Sides;
					if (rb != null && Vector3.Dot(rb.velocity, n) < 0f)
						rb.velocity -= n * Vector3.Dot(rb.velocity, n);
				}
			}
			return flags;
		}

		/// <summary>True when a solid collider other than the mover lies straight below the point.</summary>
		internal static bool SolidBelow(Collider mover, Vector3 from)
		{
			foreach (RaycastHit h in RaycastAll(from, Vector3.down, Mathf.Infinity, DefaultRaycastLayers))
				if (!h.collider.isTrigger && !InTree(h.collider.transform, mover.transform))
					return true;
			return false;
		}

		/// <summary>Once a frame: moves the non-kinematic bodies, then sends trigger and collision
		/// messages for the pairs that began or stopped overlapping.</summary>
		internal static void Simulate(float dt)
		{
			List<Collider> solids = LiveColliders();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = (Rigidbody)o;
				if (rb.isKinematic)
					continue;
				if (rb.useGravity)
					rb.velocity += gravity * dt;
				rb.velocity *= 1f / (1f + rb.drag * dt);
				rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
				Transform t = rb.transform;
				t.position += rb.velocity * dt;
				float w = rb.angularVelocity.magnitude;
				if (w > 0f)
					t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity / w) * t.rotation;
				foreach (Collider c in rb.GetComponentsInChildren<Collider>())
					if (c.Live && !c.isTrigger)
						PushOut(c, rb, solids);
			}

			List<Collider> all = LiveColliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				Collider a = all[i];
				Shape sa = a.WorldShape();
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider b = all[j];
					if (Ignored(a, b))
						continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					// As in the engine, something must move: a rigidbody or a controller on one side; a
					// collision needs a body that is not kinematic.
					bool moving = ra != null || rb != null || a is CharacterController || b is CharacterController;
					bool dynamic = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if (!(trigger ? moving : dynamic) || (ra != null && ReferenceEquals(ra, rb)))
						continue;
					if (!Overlap(sa, b.WorldShape()))
						continue;
					(Collider, Collider) pair = Order(a, b);
					now.Add(pair);
					if (touching.Contains(pair))
						continue;
					if (trigger)
					{
						Send(a, "OnTriggerEnter", b);
						Send(b, "OnTriggerEnter", a);
					}
					else
					{
						Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
						Send(a, "OnCollisionEnter", MakeCollision(a, b, vb - va));
						Send(b, "OnCollisionEnter", MakeCollision(b, a, va - vb));
					}
				}
			}
			foreach ((Collider, Collider) pair in touching)
			{
				if (now.Contains(pair) || !pair.Item1.Live || !pair.Item2.Live)
					continue;
				if (pair.Item1.isTrigger || pair.Item2.isTrigger)
				{
					Send(pair.Item1, "OnTriggerExit", pair.Item2);
					Send(pair.Item2, "OnTriggerExit", pair.Item1);
				}
			}
			touching = now;
		}

		static (Collider, Collider) Order(Collider a, Collider b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		static Collision MakeCollision(Collider self, Collider other, Vector3 relativeVelocity)
		{
			Vector3 p, q;
			ClosestPoints(self.WorldShape(), other.WorldShape(), out p, out q);
			Collision c = new Collision();
			c.collider = other;
			c.relativeVelocity = relativeVelocity;
			ContactPoint cp = new ContactPoint();
			cp.point = q;
			cp.normal = (p - q).sqrMagnitude > 0f ? (p - q).normalized : Vector3.up;
			cp.thisCollider = self;
			cp.otherCollider = other;
			c.contacts = new ContactPoint[] { cp };
			return c;
		}

		/// <summary>Sends to the collider's object and, when it is a part of a body elsewhere, to the body's.</summary>
		static void Send(Collider c, string message, object arg)
		{
			if (!c.Live)
				return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject)
				r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Where the ray first enters the shape, if within maxDistance; rays that start inside
		/// miss, as in the engine.</summary>
		static bool RayShape(Vector3 o, Vector3 d, Shape s, float maxDistance, out float dist, out Vector3 normal)
		{
			dist = 0f;
			normal = Vector3.zero;
			if (s.kind == Shape.Box)
			{
				float tmin = 0f, tmax = maxDistance;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-8f)
					{
						if (o[i] < s.a[i] || o[i] > s.b[i])
							return false;
						continue;
					}
					float t1 = (s.a[i] - o[i]) / d[i], t2 = (s.b[i] - o[i]) / d[i];
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
					if (t1 > tmin) { tmin = t1; axis = i; }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax)
						return false;
				}
				if (axis < 0)
					return false;
				dist = tmin;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0f ? -1f : 1f;
				normal = n;
				return true;
			}
			// A point or a segment: spheres along the core, a radius apart at most.
			int steps = s.kind == Shape.Point ? 1 : Mathf.Min(32, 2 + (int)((s.b - s.a).magnitude / Mathf.Max(s.radius * 0.5f, 0.01f)));
			bool hit = false;
			for (int k = 0; k < steps; k++)
			{
				Vector3 c = steps == 1 ? s.a : Vector3.Lerp(s.a, s.b, k / (float)(steps - 1));
				Vector3 oc = o - c;
				float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - s.radius * s.radius;
				if (cc <= 0f)
					return false;
				float disc = b * b - cc;
				if (disc < 0f)
					continue;
				float t = -b - Mathf.Sqrt(disc);
				if (t >= 0f && t <= maxDistance && (!hit || t < dist))
				{
					hit = true;
					dist = t;
					normal = (o + d * t - s.Closest(o + d * t)).normalized;
				}
			}
			return hit;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float dist;
				Vector3 n;
				if (!RayShape(origin, d, c.WorldShape(), distance, out dist, out n))
					continue;
				RaycastHit h = new RaycastHit();
				h.point = origin + d * dist;
				h.normal = n;
				h.distance = dist;
				h.collider = c;
				hits.Add(h);
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in RaycastAll(origin, direction, distance, layerMask))
			{
				if (!found || h.distance < hitInfo.distance)
					hitInfo = h;
				found = true;
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}
	}
}
