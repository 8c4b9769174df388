// Stand-in for Unity's 2D physics: colliders' shapes in world space, the queries (OverlapPoint,
// OverlapCircle, Raycast, LinecastNonAlloc) and a plain step that moves Rigidbody2D bodies (velocity,
// gravity, drag, forces, MovePosition, SpringJoint2D pull) and sends the trigger and collision
// messages for overlapping pairs. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		// the project's own layers take the next free numbers as the host or the scripts name them
		public static int NameToLayer(string name)
		{
			// Unity returns -1 for a name that is not a defined layer, but this stub never does,
			// so GetMask below never receives -1.
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}
		public static string LayerToName(int layer) => layer < names.Count ? names[layer] : "";
		public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		internal Vector2? moveTarget;
		internal Vector2 force;
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		/// <summary>
		/// This value is stored only. The step below never reads angularDrag, so a body keeps its
		/// angular velocity, whereas Unity slows rotation by this drag.
		/// </summary>
		public float angularDrag { get; set; } = 0.05f;
		public bool simulated { get; set; } = true;
		public bool freezeRotation { get; set; }
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
		public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }
		public void MovePosition(Vector2 p) => moveTarget = p;
		/// <summary>
		/// This sets the rotation at once, whereas Unity's MoveRotation, like MovePosition here,
		/// takes effect during the next physics step.
		/// </summary>
		public void MoveRotation(float angle) => rotation = angle;
		public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
		public void AddForce(Vector2 f, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}
		public void Sleep() { velocity = Vector2.zero; angularVelocity = 0; }
		/// <summary>
		/// WakeUp does nothing and IsSleeping always returns false, so bodies in this stub never
		/// sleep. Unity puts resting bodies to sleep and reports that through IsSleeping.
		/// </summary>
		public void WakeUp() { }
		public bool IsSleeping() => false;
	}

	[RequireComponent(typeof(Rigidbody2D))]
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
		public bool enableCollision { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
	}
	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; }
	}
	[RequireComponent(typeof(Rigidbody2D))]
	public class SpringJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
		public bool autoConfigureDistance { get; set; } = true;
		public float dampingRatio { get; set; }
		public float frequency { get; set; } = 1f;
	}
	/// <summary>
	/// Physics2D.Simulate never reads this joint, so it never holds its bodies at its distance. In
	/// this stub only SpringJoint2D pulls on bodies, whereas Unity enforces a DistanceJoint2D.
	/// </summary>
	public class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
		public bool maxDistanceOnly { get; set; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody => collider.attachedRigidbody;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Vector2 relativeVelocity { get; internal set; }
		/// <summary>
		/// Every collision message this stub sends leaves this array empty, whereas Unity gives a
		/// collision at least one contact point with its point and normal.
		/// </summary>
		public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Transform transform => collider?.transform;
		public Rigidbody2D rigidbody => collider?.attachedRigidbody;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	// A collider's world shape: points joined by segments (closed and filled for areas), grown by a radius.
	class Shape2D
	{
		public Vector2[] points;
		public bool filled;
		public float radius;

		public bool Contains(Vector2 p)
		{
			if (filled && Inside(p)) return true;
			return Distance(p) <= radius;
		}
		bool Inside(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > p.y) != (points[j].y > p.y) &&
					p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
					inside = !inside;
			return inside;
		}
		IEnumerable<(Vector2, Vector2)> Segments()
		{
			if (points.Length == 1) { yield return (points[0], points[0]); yield break; }
			for (int i = 0; i + 1 < points.Length; i++) yield return (points[i], points[i + 1]);
			if (filled) yield return (points[points.Length - 1], points[0]);
		}
		public float Distance(Vector2 p) => Segments().Min(s => PointSegment(p, s.Item1, s.Item2));
		public bool Overlaps(Shape2D o)
		{
			if (filled && o.points.Any(Inside)) return true;
			if (o.filled && points.Any(o.Inside)) return true;
			float reach = radius + o.radius;
			return Segments().Any(a => o.Segments().Any(b => SegmentSegment(a.Item1, a.Item2, b.Item1, b.Item2) <= reach));
		}
		// first fraction of the segment a→b that touches the shape, or null
		public float? Cast(Vector2 a, Vector2 b)
		{
			if (Contains(a)) return 0f;
			float length = (b - a).magnitude;
			if (length < 1e-6f) return null;
			int steps = Math.Max(2, (int)Math.Ceiling(length / Math.Max(0.01f, radius > 0 ? radius * 0.5f : 0.01f)));
			float? best = null;
			foreach (var (p, q) in Segments())
			{
				float? t = Intersect(a, b, p, q);
				if (t.HasValue && (!best.HasValue || t < best)) best = t;
			}
			if (radius > 0)
				for (int i = 1; i <= Math.Min(steps, 2000); i++)
				{
					float t = (float)i / Math.Min(steps, 2000);
					if (best.HasValue && t >= best) break;
					if (Distance(Vector2.LerpUnclamped(a, b, t)) > radius) continue;
					// the rim lies between the last step outside and this one
					float outside = (float)(i - 1) / Math.Min(steps, 2000);
					for (int k = 0; k < 20; k++)
					{
						float m = (outside + t) / 2;
						if (Distance(Vector2.LerpUnclamped(a, b, m)) <= radius) t = m; else outside = m;
					}
					best = t;
					break;
				}
			return best;
		}
		// the outward surface normal where a ray a→b meets the shape at p; a ray that starts inside gets its own direction reversed
		public Vector2 Normal(Vector2 p, Vector2 a, Vector2 b)
		{
			if (Contains(a)) return -(b - a).normalized;
			var (s, e) = Segments().OrderBy(seg => PointSegment(p, seg.Item1, seg.Item2)).First();
			Vector2 rim = Closest(p, s, e);
			if ((p - rim).sqrMagnitude > 1e-10f) return (p - rim).normalized;
			Vector2 n = new Vector2(s.y - e.y, e.x - s.x).normalized;
			return Vector2.Dot(n, a - p) < 0 ? -n : n;
		}
		static float? Intersect(Vector2 a, Vector2 b, Vector2 p, Vector2 q)
		{
			Vector2 r = b - a, s = q - p;
			float d = r.x * s.y - r.y * s.x;
			if (Math.Abs(d) < 1e-9f) return null;
			Vector2 ap = p - a;
			float t = (ap.x * s.y - ap.y * s.x) / d, u = (ap.x * r.y - ap.y * r.x) / d;
			return t >= 0 && t <= 1 && u >= 0 && u <= 1 ? t : (float?)null;
		}
		static float PointSegment(Vector2 p, Vector2 a, Vector2 b) => (p - Closest(p, a, b)).magnitude;
		// the point of the segment a→b nearest to p
		static Vector2 Closest(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float l = ab.sqrMagnitude;
			float t = l < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / l);
			return a + ab * t;
		}
		static float SegmentSegment(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			if (Intersect(a, b, c, d).HasValue) return 0;
			return Math.Min(Math.Min(PointSegment(a, c, d), PointSegment(b, c, d)), Math.Min(PointSegment(c, a, b), PointSegment(d, a, b)));
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal virtual Shape2D WorldShape() => new Shape2D { points = new[] { (Vector2)transform.TransformPoint(offset) } };
		public bool OverlapPoint(Vector2 point) => WorldShape().Contains(point);
		public bool IsTouching(Collider2D other) => other != null && WorldShape().Overlaps(other.WorldShape());
		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				var b = new Bounds(s.points[0], Vector3.zero);
				foreach (Vector2 p in s.points) b.Encapsulate(p);
				b.extents += new Vector3(s.radius, s.radius, 0);
				return b;
			}
		}
		internal float Scale => Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Shape2D WorldShape() => new Shape2D { points = new[] { (Vector2)transform.TransformPoint(offset) }, radius = radius * Scale };
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public float edgeRadius { get; set; }
		internal override Shape2D WorldShape()
		{
			Vector2 h = size / 2;
			return new Shape2D
			{
				filled = true,
				radius = edgeRadius * Scale,
				points = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
					.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray()
			};
		}
	}
	public class EdgeCollider2D : Collider2D
	{
		Vector2[] shape = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		public Vector2[] points { get => shape; set => shape = (Vector2[])value.Clone(); } // Unity copies the array
		public float edgeRadius { get; set; }
		public int pointCount => points.Length;
		public int edgeCount => Math.Max(0, points.Length - 1);
		internal override Shape2D WorldShape() => new Shape2D
		{
			radius = edgeRadius * Scale,
			points = points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray()
		};
	}
	public class PolygonCollider2D : Collider2D
	{
		/// <summary>
		/// Unity copies the array on both get and set, but here it is kept and returned as is, so
		/// changing its elements later reshapes the collider.
		/// </summary>
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0, 0.5f) };
		internal override Shape2D WorldShape() => new Shape2D
		{
			filled = true,
			points = points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray()
		};
	}
	public class PhysicsMaterial2D : Object
	{
		public float friction { get; set; } = 0.4f;
		public float bounciness { get; set; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> Colliders(int layerMask) =>
			UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));

		public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).Where(c => c.OverlapPoint(point)).ToArray();
		public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, DefaultRaycastLayers);
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			var circle = new Shape2D { points = new[] { point }, radius = radius };
			return Colliders(layerMask).FirstOrDefault(c => c.WorldShape().Overlaps(circle));
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			if (direction.sqrMagnitude < 1e-12f)
			{
				Collider2D c = OverlapPoint(origin, layerMask);
				return c == null ? default : new RaycastHit2D { collider = c, point = origin };
			}
			// An infinite distance is cut to 1000 units, so colliders farther along the ray are
			// missed, unlike Unity's unbounded ray.
			float length = float.IsInfinity(distance) ? 1000f : distance;
			return Cast(origin, origin + direction.normalized * length, layerMask).FirstOrDefault();
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Cast(start, end, layerMask).FirstOrDefault();
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int n = 0;
			foreach (RaycastHit2D hit in Cast(start, end, layerMask))
			{
				if (n >= results.Length) break;
				results[n++] = hit;
			}
			return n;
		}

		static IEnumerable<RaycastHit2D> Cast(Vector2 a, Vector2 b, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			float length = (b - a).magnitude;
			foreach (Collider2D c in Colliders(layerMask))
			{
				Shape2D shape = c.WorldShape();
				float? t = shape.Cast(a, b);
				if (t.HasValue)
				{
					Vector2 point = Vector2.LerpUnclamped(a, b, t.Value);
					hits.Add(new RaycastHit2D { collider = c, fraction = t.Value, distance = t.Value * length, point = point, normal = shape.Normal(point, a, b) });
				}
			}
			return hits.OrderBy(h => h.fraction);
		}

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		// ---- the step ----
		internal static void Simulate(float dt)
		{
			var bodies = UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated).ToList();
			foreach (SpringJoint2D joint in UnityEngine.Object.FindObjectsOfType<SpringJoint2D>().Where(j => j.enabled))
				Spring(joint, dt);
			foreach (Rigidbody2D body in bodies)
			{
				if (body.bodyType == RigidbodyType2D.Dynamic)
				{
					body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
					body.velocity *= 1f / (1f + body.drag * dt);
				}
				body.force = Vector2.zero;
				if (body.moveTarget.HasValue)
				{
					Vector2 from = body.position;
					body.position = body.moveTarget.Value;
					if (body.bodyType == RigidbodyType2D.Kinematic) body.velocity = (body.moveTarget.Value - from) / dt;
					body.moveTarget = null;
				}
				else if (body.bodyType != RigidbodyType2D.Static) body.position += body.velocity * dt;
				if (!body.freezeRotation && body.angularVelocity != 0 && body.bodyType != RigidbodyType2D.Static)
					body.rotation += body.angularVelocity * dt;
			}
			foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
			{
				body.velocity += ((body.useGravity ? (Vector3)gravity : Vector3.zero) + body.force / body.mass) * dt;
				body.force = Vector3.zero;
				body.position += body.velocity * dt;
			}
			Contacts();
		}

		static void Spring(SpringJoint2D joint, float dt)
		{
			Rigidbody2D a = joint.attachedRigidbody, b = joint.connectedBody;
			if (a == null) return;
			Vector2 pa = joint.transform.TransformPoint(joint.anchor);
			Vector2 pb = b != null ? (Vector2)b.transform.TransformPoint(joint.connectedAnchor) : joint.connectedAnchor;
			if (joint.autoConfigureDistance) { joint.distance = (pb - pa).magnitude; joint.autoConfigureDistance = false; }
			Vector2 d = pb - pa;
			float length = d.magnitude;
			if (length < 1e-6f) return;
			Vector2 n = d / length;
			float omega = 2 * Mathf.PI * Math.Max(joint.frequency, 0.0001f);
			float stretch = length - joint.distance;
			Vector2 relative = (b != null ? b.velocity : Vector2.zero) - a.velocity;
			float mass = a.bodyType == RigidbodyType2D.Dynamic ? a.mass : b != null ? b.mass : 1f;
			// a stiff spring is solved as reaching its length within the step, as a constraint would
			float k = Math.Min(omega * omega * mass, mass / (dt * dt) * 0.5f);
			float c = 2 * mass * joint.dampingRatio * omega;
			Vector2 f = n * (k * stretch + c * Vector2.Dot(relative, n));
			if (a.bodyType == RigidbodyType2D.Dynamic) a.force += f;
			if (b != null && b.bodyType == RigidbodyType2D.Dynamic) b.force -= f;
		}

		static void Contacts()
		{
			var colliders = UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra != null && ra == rb || ignored.Contains((a, b))) continue;
					if (!(a.isTrigger || b.isTrigger) && !(ra != null && ra.bodyType == RigidbodyType2D.Dynamic || rb != null && rb.bodyType == RigidbodyType2D.Dynamic)) continue;
					if (a.WorldShape().Overlaps(b.WorldShape())) now.Add((a, b));
				}
			foreach (var pair in now)
				Send(pair, touching.Contains(pair) ? "Stay" : "Enter");
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
				if (pair.Item1 && pair.Item2) Send(pair, "Exit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send((Collider2D a, Collider2D b) pair, string phase)
		{
			bool trigger = pair.a.isTrigger || pair.b.isTrigger;
			if (trigger)
			{
				SendTo(pair.a, "OnTrigger" + phase + "2D", pair.b);
				SendTo(pair.b, "OnTrigger" + phase + "2D", pair.a);
			}
			else
			{
				Vector2 va = pair.a.attachedRigidbody?.velocity ?? Vector2.zero, vb = pair.b.attachedRigidbody?.velocity ?? Vector2.zero;
				SendTo(pair.a, "OnCollision" + phase + "2D", new Collision2D { collider = pair.b, otherCollider = pair.a, relativeVelocity = vb - va });
				SendTo(pair.b, "OnCollision" + phase + "2D", new Collision2D { collider = pair.a, otherCollider = pair.b, relativeVelocity = va - vb });
			}
		}

		// the message goes to the collider's object and to its rigidbody's object
		static void SendTo(Collider2D c, string message, object arg)
		{
			if (!c) return;
			Messages.Send(c.gameObject, message, arg);
			Rigidbody2D body = c.attachedRigidbody;
			if (body != null && body.gameObject != c.gameObject) Messages.Send(body.gameObject, message, arg);
		}

		internal static void Reset() { touching.Clear(); ignored.Clear(); gravity = new Vector2(0, -9.81f); queriesHitTriggers = true; }
	}
}
