// Stand-in for the Unity engine (physics, kept simple: sphere, box and capsule colliders, CharacterController, Rigidbody, queries,
// trigger and collision messages at each fixed step; NavMeshAgent walks straight to its destination): a plain host that lets the scripts run.
// As in Unity 4, queries hit triggers and skip layer 2 (Ignore Raycast) by default, and a trigger or collision message needs
// a Rigidbody or a CharacterController on one of the two objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider == null ? null : m_collider.transform; } }
		public Rigidbody rigidbody { get { return m_collider == null ? null : m_collider.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;
		public Collider collider { get { return m_collider; } }
		public GameObject gameObject { get { return m_collider.gameObject; } }
		public Transform transform { get { return m_collider.transform; } }
		public Rigidbody rigidbody { get { return m_collider.attachedRigidbody; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public class Collider : Component
	{
		bool m_enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal bool Live { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy && !gameObject.IsAsset; } }

		// the shape in world space: a segment from a to b swollen by radius, or a box
		internal virtual void Shape(out Vector3 a, out Vector3 b, out float radius) { a = b = transform.position; radius = 0f; }
		internal virtual bool IsBox { get { return false; } }

		internal virtual float Distance(Vector3 p)
		{
			Vector3 a, b; float r;
			Shape(out a, out b, out r);
			return (Physics.ClosestOnSegment(a, b, p) - p).magnitude - r;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 a, b; float r;
				Shape(out a, out b, out r);
				var bo = new Bounds(a, Vector3.zero);
				bo.Encapsulate(b);
				bo.extents += new Vector3(r, r, r);
				return bo;
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Physics.Capsule(transform, center, radius, height, direction, out a, out b, out r);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override bool IsBox { get { return true; } }
		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 h = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
			Vector3 c = transform.TransformPoint(center);
			Quaternion q = transform.rotation;
			a = b = c; r = 0f;
			foreach (float sx in new[] { -1f, 1f })
				foreach (float sy in new[] { -1f, 1f })
					foreach (float sz in new[] { -1f, 1f })
					{
						Vector3 corner = c + q * new Vector3(h.x * sx, h.y * sy, h.z * sz);
						a = Vector3.Min(a, corner);
						b = Vector3.Max(b, corner);
					}
		}
		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
		internal override float Distance(Vector3 p)
		{
			Vector3 h = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
			Vector3 q = new Vector3(Mathf.Abs(l.x) - h.x, Mathf.Abs(l.y) - h.y, Mathf.Abs(l.z) - h.z);
			Vector3 outside = Vector3.Max(q, Vector3.zero);
			return outside.magnitude + Mathf.Min(Mathf.Max(q.x, Mathf.Max(q.y, q.z)), 0f);
		}
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center = Vector3.zero;
		[NonSerialized] Vector3 m_velocity;
		[NonSerialized] bool m_grounded = true;

		public Vector3 velocity { get { return m_velocity; } }

		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Physics.Capsule(transform, center, radius, height, 1, out a, out b, out r);
		}

		// moves by the motion; there is no floor to stand on, so it counts as grounded while it doesn't rise
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			float dt = Time.deltaTime > 0f ? Time.deltaTime : Time.fixedDeltaTime;
			m_velocity = motion / dt;
			m_grounded = motion.y <= 0f;
			return m_grounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;

		float Mass { get { return mass > 0f ? mass : 1f; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / Mass * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / Mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			}
		}
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			float k = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
			// torque is divided by the mass, not by an inertia tensor as in Unity, so a body's
			// shape and size do not change how fast it spins
			angularVelocity += torque / (mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? 1f : Mass) * k;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * dt);
			// bodies move straight through other colliders because there is no contact response
			// here, unlike Unity, which pushes bodies apart and bounces them
			transform.position += velocity * dt;
			if (angularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
		}
	}

	public class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		const float Far = 100000f;

		static Dictionary<long, KeyValuePair<Collider, Collider>> s_triggers = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static HashSet<long> s_contacts = new HashSet<long>();

		internal static void Reset()
		{
			s_triggers.Clear();
			s_contacts.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		internal static void Capsule(Transform t, Vector3 center, float radius, float height, int direction, out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = t.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float along = Mathf.Abs(direction == 0 ? s.x : direction == 2 ? s.z : s.y);
			float across = direction == 0 ? Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)) : direction == 2 ? Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) : Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			r = radius * across;
			float half = Mathf.Max(0f, height * along * 0.5f - r);
			Vector3 c = t.TransformPoint(center);
			Vector3 d = t.rotation * axis * half;
			a = c - d; b = c + d;
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			if (len < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		static List<Collider> Colliders(int layerMask)
		{
			var list = new List<Collider>();
			foreach (GameObject g in World.SceneObjects())
			{
				if (!g.activeInHierarchy || ((1 << g.layer) & layerMask) == 0) continue;
				foreach (Component c in g.m_components)
				{
					var col = c as Collider;
					if (col != null && col.Live) list.Add(col);
				}
			}
			return list;
		}

		// sphere tracing along the ray against the distance to each collider
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			// an infinite or longer distance is cut to Far, so nothing beyond 100000 units is hit,
			// while in Unity Mathf.Infinity sets no limit
			if (float.IsInfinity(distance) || distance > Far) distance = Far;
			bool found = false;
			float best = distance;
			foreach (Collider c in Colliders(layerMask))
			{
				float t = 0f;
				// each collider gets at most 256 steps of at least 1e-3 each, so a surface not
				// reached within that walk is not hit, unlike Unity's exact queries
				for (int i = 0; i < 256 && t <= best; i++)
				{
					Vector3 p = origin + dir * t;
					float d = c.Distance(p) - radius;
					if (d < 1e-3f)
					{
						if (i == 0 && d < -1e-3f) break;
						best = t;
						found = true;
						hit.m_collider = c;
						hit.distance = t;
						hit.normal = Normal(c, p);
						hit.point = p - hit.normal * radius;
						break;
					}
					t += Mathf.Max(d, 1e-3f);
				}
			}
			return found;
		}

		static Vector3 Normal(Collider c, Vector3 p)
		{
			const float e = 1e-3f;
			var n = new Vector3(
				c.Distance(p + new Vector3(e, 0f, 0f)) - c.Distance(p - new Vector3(e, 0f, 0f)),
				c.Distance(p + new Vector3(0f, e, 0f)) - c.Distance(p - new Vector3(0f, e, 0f)),
				c.Distance(p + new Vector3(0f, 0f, e)) - c.Distance(p - new Vector3(0f, 0f, e)));
			return n.normalized;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Cast(origin, 0f, direction, out h, Far, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Cast(origin, 0f, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Cast(origin, 0f, direction, out hitInfo, Far, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, 0f, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, 0f, direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Cast(ray.origin, 0f, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) { return Cast(origin, radius, direction, out hitInfo, Far, DefaultRaycastLayers); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, radius, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, radius, direction, out hitInfo, distance, layerMask); }

		public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, 0f, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).FindAll(c => c.Distance(position) <= radius).ToArray();
		}

		static bool Overlap(Collider x, Collider y)
		{
			// two boxes are tested by their world-aligned bounds, so rotated boxes can count as
			// touching where Unity, which tests the boxes themselves, finds no overlap
			if (x.IsBox && y.IsBox) return x.bounds.Intersects(y.bounds);
			if (x.IsBox) { Collider t = x; x = y; y = t; }
			Vector3 a, b; float r;
			x.Shape(out a, out b, out r);
			for (int i = 0; i <= 8; i++)
				if (y.Distance(Vector3.Lerp(a, b, i / 8f)) <= r) return true;
			return false;
		}

		static long Key(Collider x, Collider y) { return ((long)x.GetInstanceID() << 32) | (uint)y.GetInstanceID(); }

		static void Send(Collider to, string message, object arg)
		{
			to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// one fixed step: bodies move, then trigger and collision messages for what overlaps now
		internal static void Simulate(float dt)
		{
			foreach (GameObject g in World.SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				var rb = g.GetComponent<Rigidbody>();
				if (rb != null) rb.Integrate(dt);
			}
			List<Collider> all = Colliders(AllLayers);
			var triggers = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			var contacts = new HashSet<long>();
			var enters = new List<KeyValuePair<Collider, Collider>>();
			var stays = new List<KeyValuePair<Collider, Collider>>();
			var collisions = new List<KeyValuePair<Collider, Collider>>();
			int n = all.Count;
			var bodies = new Rigidbody[n];
			var moving = new bool[n];
			var boxes = new Bounds[n];
			for (int i = 0; i < n; i++)
			{
				bodies[i] = all[i].attachedRigidbody;
				moving[i] = bodies[i] != null || all[i] is CharacterController;
				boxes[i] = all[i].bounds;
			}
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
				{
					Collider x = all[i], y = all[j];
					if ((!moving[i] && !moving[j]) || x.gameObject == y.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					if (x.isTrigger)
					{
						if (!Overlap(x, y)) continue;
						long k = Key(x, y);
						triggers[k] = new KeyValuePair<Collider, Collider>(x, y);
						(s_triggers.ContainsKey(k) ? stays : enters).Add(triggers[k]);
					}
					else if (!y.isTrigger && i < j && (bodies[i] != null || bodies[j] != null) && Overlap(x, y))
					{
						// any Rigidbody is enough for a collision message, kinematic ones too,
						// while Unity needs a non-kinematic Rigidbody on one side
						long k = Key(x, y);
						contacts.Add(k);
						if (!s_contacts.Contains(k)) collisions.Add(new KeyValuePair<Collider, Collider>(x, y));
					}
				}
			var exits = new List<KeyValuePair<Collider, Collider>>();
			foreach (var kv in s_triggers)
				if (!triggers.ContainsKey(kv.Key) && kv.Value.Key.Live && kv.Value.Value.Live) exits.Add(kv.Value);
			s_triggers = triggers;
			s_contacts = contacts;
			// the trigger's own object hears of the other collider, and the other object of the trigger
			foreach (var p in enters) { Send(p.Key, "OnTriggerEnter", p.Value); Send(p.Value, "OnTriggerEnter", p.Key); }
			foreach (var p in stays) { Send(p.Key, "OnTriggerStay", p.Value); Send(p.Value, "OnTriggerStay", p.Key); }
			foreach (var p in exits) { Send(p.Key, "OnTriggerExit", p.Value); Send(p.Value, "OnTriggerExit", p.Key); }
			// only OnCollisionEnter is sent, on the first step of a contact, while Unity also
			// sends OnCollisionStay and OnCollisionExit
			foreach (var p in collisions)
			{
				Send(p.Key, "OnCollisionEnter", MakeCollision(p.Key, p.Value));
				Send(p.Value, "OnCollisionEnter", MakeCollision(p.Value, p.Key));
			}
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Vector3 a, b; float r;
			self.Shape(out a, out b, out r);
			// the contact is the point on the other collider's bounds nearest the middle of this
			// collider's shape, not the exact touching point Unity reports
			Vector3 point = other.ClosestPointOnBounds((a + b) * 0.5f);
			var contact = new ContactPoint { point = point, normal = ((a + b) * 0.5f - point).normalized };
			return new Collision { m_collider = other, m_contacts = new[] { contact } };
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool updateRotation = true;
		[NonSerialized] Vector3 m_destination;
		[NonSerialized] bool m_hasPath;
		[NonSerialized] bool m_stopped;
		[NonSerialized] Vector3 m_velocity;

		public Vector3 destination { get { return m_destination; } set { SetDestination(value); } }
		public Vector3 velocity { get { return m_velocity; } }
		public float remainingDistance { get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; } }

		// as in Unity 4, a new destination also sets a stopped agent going again
		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			m_hasPath = true;
			m_stopped = false;
			// always reports success, while Unity returns false when the destination cannot be set
			return true;
		}
		public void Stop() { Stop(false); }
		/// <summary>
		/// stopUpdates is ignored and the agent halts at once, while in Unity the flag decides
		/// whether the agent keeps updating its transform
		/// </summary>
		public void Stop(bool stopUpdates)
		{
			m_stopped = true;
			m_velocity = Vector3.zero;
		}
		public void Resume() { m_stopped = false; }

		internal override void EngineTick(float dt)
		{
			if (!enabled || m_stopped || !m_hasPath || dt <= 0f)
			{
				m_velocity = Vector3.zero;
				return;
			}
			Vector3 to = m_destination - transform.position;
			float dist = to.magnitude;
			if (dist <= Mathf.Max(stoppingDistance, 1e-3f))
			{
				m_velocity = Vector3.zero;
				return;
			}
			float step = Mathf.Min(speed * dt, dist - stoppingDistance);
			// full speed is reached at once and the turn below is instant, while Unity's agent
			// accelerates and turns at a limited angular speed
			m_velocity = to / dist * speed;
			transform.position += to / dist * step;
			var flat = new Vector3(to.x, 0f, to.z);
			if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
