// Stand-in for the engine's physics: plain bodies, a fixed joint, colliders, swept first
// touches (no response), triggers and raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 centerOfMass; // stored only
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		// A force in the body's own axes applied over one fixed step.
		public void AddRelativeForce(Vector3 force) { velocity += rotation * force / mass * Time.fixedDeltaTime; }
		/// <summary>
		/// Both moves set the transform at once. Unity applies MovePosition and MoveRotation to a
		/// kinematic body during the next physics step instead.
		/// </summary>
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion q) { rotation = q; }
	}

	public class Joint : Component
	{
		Rigidbody body;
		Vector3 relPos;
		Quaternion relRot;
		// Connecting records the body's pose relative to the joint; null releases it.
		public Rigidbody connectedBody
		{
			get { return body; }
			set
			{
				body = value;
				if (value == null) return;
				relPos = transform.InverseTransformPoint(value.position);
				relRot = Quaternion.Inverse(transform.rotation) * value.rotation;
			}
		}
		/// <summary>
		/// Snaps the held body onto the recorded pose and zeroes its velocity every step. Unity's
		/// FixedJoint is solved as a physics constraint instead.
		/// </summary>
		internal void Hold()
		{
			body.rotation = transform.rotation * relRot;
			body.position = transform.TransformPoint(relPos);
			body.velocity = Vector3.zero;
		}
	}

	public class FixedJoint : Joint { }

	// World shape: segment a-b inflated by r, or a box (centre c, rotation q, half size h).
	internal struct Shape
	{
		public Vector3 a, b, c, h;
		public Quaternion q;
		public float r;
		public bool box;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		// The nearest body on this object or above it.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null && !r.pendingDestroy) return r;
				}
				return null;
			}
		}
		internal abstract Shape World();
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Shape World()
		{
			Vector3 p = transform.TransformPoint(center);
			return new Shape { a = p, b = p, r = radius * Physics.MaxAbs(transform.lossyScale) };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1; // 0 x, 1 y, 2 z
		internal override Shape World()
		{
			Vector3 s = transform.lossyScale, e = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float r = radius * Physics.MaxAbs(Vector3.Scale(s, Vector3.one - e));
			float half = Mathf.Max(0, height * Physics.MaxAbs(Vector3.Scale(s, e)) / 2 - r);
			Vector3 c = transform.TransformPoint(center), ax = transform.TransformDirection(e) * half;
			return new Shape { a = c - ax, b = c + ax, r = r };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Shape World()
		{
			Vector3 s = transform.lossyScale;
			Vector3 h = Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) * 0.5f;
			return new Shape { box = true, c = transform.TransformPoint(center), q = transform.rotation, h = h };
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		internal Collision(Collider other, Rigidbody body, GameObject go, ContactPoint cp, Vector3 rel)
		{
			collider = other; rigidbody = body; gameObject = go; contacts = new[] { cp }; relativeVelocity = rel;
		}
		public GameObject gameObject { get; }
		public Collider collider { get; }
		public Rigidbody rigidbody { get; }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
		public ContactPoint[] contacts { get; }
		public Vector3 relativeVelocity { get; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody b = rigidbody; return b != null ? b.transform : collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Eps = 1e-4f;
		struct Pair { public Collider a, b; }
		static List<Pair> touching = new List<Pair>(), inside = new List<Pair>();
		static readonly Vector3[] segs = new Vector3[24];

		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
		static bool Live(Component x) { return x != null && !x.pendingDestroy && !x.gameObject.pendingDestroy && x.gameObject.activeInHierarchy; }
		static bool Ok(Collider c) { return Live(c) && c.enabled; }
		static bool Has(List<Pair> l, Collider a, Collider b)
		{
			foreach (Pair p in l)
				if (ReferenceEquals(p.a, a) && ReferenceEquals(p.b, b) || ReferenceEquals(p.a, b) && ReferenceEquals(p.b, a)) return true;
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, out _, distance); }

		// Nearest non-trigger hit; as in the engine, a collider holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = default(RaycastHit);
			Vector3 dir = direction.normalized, pa, pb;
			if (dir.sqrMagnitude < 0.5f || !(distance > 0)) return false;
			distance = Mathf.Min(distance, 1e6f);
			Shape ray = new Shape { a = origin, b = origin };
			float best = float.MaxValue;
			foreach (Collider c in Host.Components<Collider>())
			{
				// Triggers are skipped and there is no layer mask. Unity's Raycast hits triggers
				// by default unless Physics.queriesHitTriggers is turned off.
				if (c.isTrigger || !Ok(c)) continue;
				Shape s = c.World();
				float t = Sweep(ray, dir * distance, s, out pa, out pb);
				if (t <= 0 || t * distance >= best) continue;
				best = t * distance;
				hit.distance = best;
				hit.point = origin + dir * best;
				hit.normal = Normal(s, hit.point);
				hit.collider = c;
			}
			return hit.collider != null;
		}

		// One fixed step, called by the frame right after FixedUpdate.
		internal static void Reset() { touching.Clear(); inside.Clear(); }

		internal static void Simulate(float dt)
		{
			List<Collider> cols = Host.Components<Collider>();
			cols.RemoveAll(c => !Ok(c));
			var held = new HashSet<object>(ReferenceEqualityComparer.Instance);
			foreach (Joint j in Host.Components<Joint>())
				if (Live(j) && Live(j.connectedBody)) { j.Hold(); held.Add(j.connectedBody); }
			foreach (Rigidbody rb in Host.Components<Rigidbody>())
				if (Live(rb) && !rb.isKinematic && !held.Contains(rb)) Move(rb, cols, dt);
			cols = Host.Components<Collider>();
			cols.RemoveAll(c => !Ok(c));
			var alive = new HashSet<object>(cols, ReferenceEqualityComparer.Instance);
			// Parted pairs may touch again; pairs with colliders no longer live drop quietly.
			touching.RemoveAll(p => !In(alive, p) || Gap(p.a.World(), p.b.World(), out _, out _) > Eps);
			Triggers(cols, alive);
		}

		static void Move(Rigidbody rb, List<Collider> cols, float dt)
		{
			if (rb.useGravity) rb.velocity += gravity * dt;
			Vector3 d = rb.velocity * dt, pa, pb;
			var mine = new List<Collider>();
			var from = new List<Shape>();
			foreach (Collider c in cols)
				if (!c.isTrigger && Ok(c) && c.attachedRigidbody == rb) { mine.Add(c); from.Add(c.World()); }
			rb.position += d;
			// Sweep each collider's path; hits go out in the order they happen.
			var hits = new List<(float t, Collider c, Collider o, Vector3 p, Vector3 n)>();
			for (int i = 0; i < mine.Count; i++)
				foreach (Collider o in cols)
				{
					if (o.isTrigger || !Ok(o) || o.attachedRigidbody == rb) continue;
					Shape b = o.World();
					float t = Sweep(from[i], d, b, out pa, out pb);
					if (t < 0) continue;
					Vector3 p = pa - pb, at = p.sqrMagnitude > 1e-12f ? pb + p.normalized * b.r : pb;
					hits.Add((t, mine[i], o, at, Normal(b, at)));
				}
			hits.Sort((x, y) => x.t.CompareTo(y.t));
			foreach (var h in hits)
			{
				if (!Live(rb) || rb.isKinematic) return; // stopped by a script
				if (!Ok(h.c) || !Ok(h.o) || Has(touching, h.c, h.o)) continue;
				touching.Add(new Pair { a = h.c, b = h.o });
				Rigidbody ob = h.o.attachedRigidbody;
				GameObject me = rb.gameObject, him = ob != null ? ob.gameObject : h.o.gameObject;
				Vector3 rel = rb.velocity - (ob != null ? ob.velocity : Vector3.zero);
				// Only OnCollisionEnter is sent, once per pair until the pair parts. Unity also
				// sends OnCollisionStay and OnCollisionExit, and here nothing pushes the bodies
				// apart.
				Host.SendMessage(me, "OnCollisionEnter", new Collision(h.o, ob, him, new ContactPoint { point = h.p, normal = h.n, thisCollider = h.c, otherCollider = h.o }, rel));
				Host.SendMessage(him, "OnCollisionEnter", new Collision(h.c, rb, me, new ContactPoint { point = h.p, normal = -h.n, thisCollider = h.o, otherCollider = h.c }, -rel));
			}
		}

		// Body colliders (kinematic or held too) against triggers of another body or none.
		static void Triggers(List<Collider> cols, HashSet<object> alive)
		{
			var now = new List<Pair>();
			foreach (Collider c in cols)
			{
				Rigidbody b = c.attachedRigidbody;
				if (b == null) continue;
				foreach (Collider t in cols)
					if (t.isTrigger && t != c && t.attachedRigidbody != b && !Has(now, c, t) && Gap(c.World(), t.World(), out _, out _) <= Eps)
						now.Add(new Pair { a = c, b = t });
			}
			List<Pair> was = inside;
			inside = now;
			// Only OnTriggerEnter and OnTriggerExit are sent here; Unity also sends OnTriggerStay
			// each step while the pair overlaps.
			foreach (Pair p in was)
				if (!Has(now, p.a, p.b) && In(alive, p)) Tell(p, "OnTriggerExit");
			foreach (Pair p in now)
				if (!Has(was, p.a, p.b) && In(alive, p)) Tell(p, "OnTriggerEnter");
		}

		static bool In(HashSet<object> alive, Pair p) { return alive.Contains(p.a) && alive.Contains(p.b) && Ok(p.a) && Ok(p.b); }

		static void Tell(Pair p, string m)
		{
			Host.SendMessage(p.a.gameObject, m, p.b);
			if (Ok(p.b)) Host.SendMessage(p.b.gameObject, m, p.a);
		}

		// Closest point of a shape's core (segment or solid box).
		static Vector3 Near(Shape s, Vector3 p)
		{
			if (s.box)
			{
				Vector3 l = Quaternion.Inverse(s.q) * (p - s.c);
				return s.c + s.q * new Vector3(Mathf.Clamp(l.x, -s.h.x, s.h.x), Mathf.Clamp(l.y, -s.h.y, s.h.y), Mathf.Clamp(l.z, -s.h.z, s.h.z));
			}
			Vector3 ab = s.b - s.a;
			float d = ab.sqrMagnitude;
			return d < 1e-12f ? s.a : s.a + ab * Mathf.Clamp01(Vector3.Dot(p - s.a, ab) / d);
		}

		// Outward normal at a surface point.
		static Vector3 Normal(Shape s, Vector3 p)
		{
			if (!s.box) return (p - Near(s, p)).normalized;
			Vector3 l = Quaternion.Inverse(s.q) * (p - s.c);
			float x = Mathf.Abs(l.x) / (s.h.x + 1e-6f), y = Mathf.Abs(l.y) / (s.h.y + 1e-6f), z = Mathf.Abs(l.z) / (s.h.z + 1e-6f);
			return s.q * (x >= y && x >= z ? new Vector3(Mathf.Sign(l.x), 0, 0) : y >= z ? new Vector3(0, Mathf.Sign(l.y), 0) : new Vector3(0, 0, Mathf.Sign(l.z)));
		}

		// Fills segs with the core's segments (a box's 12 edges); returns the point count.
		static int Segs(Shape s)
		{
			if (!s.box) { segs[0] = s.a; segs[1] = s.b; return 2; }
			int n = 0;
			for (int i = 0; i < 8; i++)
				for (int k = 1; k < 8; k <<= 1)
					if ((i & k) == 0) { segs[n++] = Corner(s, i); segs[n++] = Corner(s, i | k); }
			return n;
		}

		static Vector3 Corner(Shape s, int i)
		{
			return s.c + s.q * new Vector3((i & 1) != 0 ? s.h.x : -s.h.x, (i & 2) != 0 ? s.h.y : -s.h.y, (i & 4) != 0 ? s.h.z : -s.h.z);
		}

		// Segment to core distance: ternary search (distance to a convex set is convex on a line).
		static float SegGap(Vector3 p0, Vector3 p1, Shape s, out Vector3 pa, out Vector3 pb)
		{
			float lo = 0, hi = (p1 - p0).sqrMagnitude > 1e-12f ? 1 : 0;
			while (hi - lo > 1e-6f)
			{
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				Vector3 x1 = Vector3.Lerp(p0, p1, m1), x2 = Vector3.Lerp(p0, p1, m2);
				if ((x1 - Near(s, x1)).sqrMagnitude <= (x2 - Near(s, x2)).sqrMagnitude) hi = m2; else lo = m1;
			}
			pa = Vector3.Lerp(p0, p1, (lo + hi) / 2);
			pb = Near(s, pa);
			return (pa - pb).magnitude;
		}

		// Surface gap (<= 0 overlapping); pa on a's core, pb on b's. Exact: a segment against the
		// other core, or each box's edges against the other box.
		static float Gap(Shape a, Shape b, out Vector3 pa, out Vector3 pb)
		{
			float best = float.MaxValue, d;
			Vector3 x, y;
			pa = pb = a.a;
			if (!a.box || b.box)
				for (int i = Segs(a) - 2; i >= 0; i -= 2)
					if ((d = SegGap(segs[i], segs[i + 1], b, out x, out y)) < best) { best = d; pa = x; pb = y; }
			if (a.box)
				for (int i = Segs(b) - 2; i >= 0; i -= 2)
					if ((d = SegGap(segs[i], segs[i + 1], a, out y, out x)) < best) { best = d; pa = x; pb = y; }
			return best - a.r - b.r;
		}

		static Shape Moved(Shape s, Vector3 d) { s.a += d; s.b += d; s.c += d; return s; }

		static float Bound(Shape s, out Vector3 c)
		{
			c = s.box ? s.c : (s.a + s.b) * 0.5f;
			return s.box ? s.h.magnitude : (s.b - s.a).magnitude * 0.5f + s.r;
		}

		// First fraction t of the move d at which a touches b, or -1; the gap is convex in t.
		static float Sweep(Shape a, Vector3 d, Shape b, out Vector3 pa, out Vector3 pb)
		{
			Vector3 ca, cb;
			float r = Bound(a, out ca) + Bound(b, out cb) + Eps;
			pa = pb = ca;
			if ((cb - Near(new Shape { a = ca, b = ca + d }, cb)).sqrMagnitude > r * r) return -1;
			if (Gap(a, b, out pa, out pb) <= Eps) return 0;
			float lo = 0, hi = 1;
			while (hi - lo > 1e-6f)
			{
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				if (Gap(Moved(a, d * m1), b, out pa, out pb) <= Gap(Moved(a, d * m2), b, out pa, out pb)) hi = m2; else lo = m1;
			}
			hi = (lo + hi) / 2;
			if (Gap(Moved(a, d * hi), b, out pa, out pb) > Eps) return -1;
			lo = 0;
			while (hi - lo > 1e-6f)
			{
				float m = (lo + hi) / 2;
				if (Gap(Moved(a, d * m), b, out pa, out pb) <= Eps) hi = m; else lo = m;
			}
			Gap(Moved(a, d * hi), b, out pa, out pb);
			return hi;
		}
	}
}
