// Stand-in for Unity's physics, kept plain: a Rigidbody turns gravity and forces into velocity
// and position at each FixedUpdate; a non-kinematic body's collider is pushed back out of the
// non-trigger colliders that it moves into, along the shallowest axis, and its velocity on that
// axis stops, and a floor that it rests on takes a share of its sliding speed; raycasts and
// overlaps test colliders' bounds, and a ray ignores a collider that holds its origin; trigger and
// collision messages are sent when two bounds begin or stop overlapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool freezeRotation;
		public RigidbodyConstraints constraints;
		public bool detectCollisions = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public bool IsSleeping() { return !isKinematic && velocity.sqrMagnitude < 1e-4f; }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }

		/// <summary>
		/// Only linear velocity is integrated: angularVelocity, angularDrag and freezeRotation are
		/// never applied, so a body never turns, unlike Unity, which simulates rotation.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0f) velocity *= Math.Max(0f, 1f - drag * dt);
			Vector3 v = velocity;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			velocity = v;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Collider : Component
	{
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;
		/// <summary>
		/// This field is never read, and floor friction comes only from FloorFriction, unlike
		/// Unity, which uses the physic material's friction.
		/// </summary>
		public PhysicMaterial material;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { var r = t.gameObject.GetComponents<Rigidbody>().FirstOrDefault(); if (r != null) return r; } return null; }
		}
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		public Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, LocalSize);
				// An axis-aligned box from the center and the scaled size alone, with rotation
				// ignored, whereas Unity's bounds enclose the rotated shape.
				return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			if (bounds.Contains(ray.origin) || !bounds.IntersectRay(ray, out float d) || d > distance) return false;
			// The normal is the reversed ray direction, not the surface normal that Unity gives.
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
			return true;
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		internal bool Live { get { return !m_destroyed && m_enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalSize { get { return size; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Spheres and capsules are handled as boxes of their extent in every query and push-out,
		/// while Unity tests their real round shapes.
		/// </summary>
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalSize { get { var s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return s; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}
	/// <summary>
	/// With no size override, a mesh collider is a unit box, whereas Unity uses the shape of its
	/// mesh.
	/// </summary>
	public class MeshCollider : Collider { }
	public class PhysicMaterial : Object { }

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Vector3 relativeVelocity { get; internal set; }
		/// <summary>
		/// This stub never fills in contact points, so contacts stays empty, unlike Unity, which
		/// lists where the bodies touch.
		/// </summary>
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		static readonly HashSet<(Collider, Collider)> s_ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
		/// <summary>The share of its sliding speed that a body resting on a floor loses per second.</summary>
		const float FloorFriction = 10f;

		static IEnumerable<Collider> All(int layerMask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();

		/// <summary>The layer collision matrix of the project's settings: bodies on these two layers pass through each other.</summary>
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			if (ignore) { s_ignoredLayers.Add((a, b)); s_ignoredLayers.Add((b, a)); }
			else { s_ignoredLayers.Remove((a, b)); s_ignoredLayers.Remove((b, a)); }
		}
		public static bool GetIgnoreLayerCollision(int a, int b) { return s_ignoredLayers.Contains((a, b)); }
		static bool Ignored(Collider a, Collider b) { return s_ignored.Contains((a, b)) || s_ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)); }

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (ignore) { s_ignored.Add((a, b)); s_ignored.Add((b, a)); }
			else { s_ignored.Remove((a, b)); s_ignored.Remove((b, a)); }
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			// Distance is measured to the collider's box bounds, not to its real shape as in
			// Unity.
			return All(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, float.PositiveInfinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(origin, direction, out RaycastHit h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray, out RaycastHit h, distance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in All(layerMask))
			{
				if (c.Raycast(ray, out RaycastHit h, distance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			var hits = new List<RaycastHit>();
			// Every layer is searched, Ignore Raycast included, whereas Unity's RaycastAll without
			// a mask uses DefaultRaycastLayers.
			foreach (Collider c in All(AllLayers)) if (c.Raycast(ray, out RaycastHit h, distance)) hits.Add(h);
			return hits.ToArray();
		}

		internal static void Step(float dt)
		{
			var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToList();
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				rb.Integrate(dt);
				// in steps of at most a quarter unit, so that a fast body does not pass through a tile
				int steps = Math.Max(1, (int)Math.Ceiling(rb.velocity.magnitude * dt / 0.25f));
				Collider floor = null;
				for (int i = 0; i < steps; i++)
				{
					rb.transform.position += rb.velocity * (dt / steps);
					floor = PushOut(rb, colliders) ?? floor;
				}
				// the floor's friction takes a share of the speed that the body slides over it with
				if (floor != null)
				{
					Vector3 slide = rb.velocity - (floor.attachedRigidbody != null ? floor.attachedRigidbody.velocity : Vector3.zero);
					slide.y = 0f;
					rb.velocity -= slide * Math.Min(1f, FloorFriction * dt);
				}
			}
			var now = new HashSet<(Collider, Collider)>();
			var moving = colliders.Where(c => c.attachedRigidbody != null).ToList();
			foreach (Collider a in moving)
				foreach (Collider b in colliders)
				{
					if (a == b || a.attachedRigidbody == b.attachedRigidbody || Ignored(a, b)) continue;
					var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					if (now.Contains(pair) || !Touching(a, b)) continue;
					now.Add(pair);
					Notify(pair, s_touching.Contains(pair) ? "Stay" : "Enter");
				}
			foreach (var pair in s_touching)
				if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
					Notify(pair, "Exit");
			s_touching = now;
		}

		/// <summary>Whether two colliders meet; a body pushed back out of a solid collider is still in contact with it.</summary>
		static bool Touching(Collider a, Collider b)
		{
			Bounds ab = a.bounds;
			if (!a.isTrigger && !b.isTrigger) ab = new Bounds(ab.center, ab.size + Vector3.one * 0.002f);
			return ab.Intersects(b.bounds);
		}

		/// <summary>Pushes a moving body out of the solid colliders it overlaps, the largest overlap first; gives the one that it was pushed up from, its floor.</summary>
		static Collider PushOut(Rigidbody rb, List<Collider> colliders)
		{
			Collider floor = null;
			if (!rb.detectCollisions) return null;
			foreach (Collider own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
			{
				var others = colliders.Where(c => !c.isTrigger && c.attachedRigidbody != rb && !Ignored(own, c))
					.OrderByDescending(c => Overlap(own.bounds, c.bounds, out int a, out float d)).ToList();
				foreach (Collider other in others)
				{
					if (Overlap(own.bounds, other.bounds, out int axis, out float depth) <= 0f) continue;
					Vector3 push = Vector3.zero, v = rb.velocity;
					push[axis] = depth;
					v[axis] = 0f;
					rb.transform.position += push;
					rb.velocity = v;
					if (axis == 1 && depth > 0f) floor = other;
				}
			}
			return floor;
		}

		/// <summary>The overlap's volume, and the shallowest axis with the signed depth that separates a from b.</summary>
		static float Overlap(Bounds a, Bounds b, out int axis, out float depth)
		{
			axis = 0; depth = 0f;
			float volume = 1f, best = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
				float o = Math.Min(up, down);
				if (o <= 1e-4f) return 0f;
				volume *= o;
				if (o < best) { best = o; axis = i; depth = up < down ? up : -down; }
			}
			return volume;
		}

		static void Notify((Collider a, Collider b) p, string phase)
		{
			if (p.a == null || p.b == null) return;
			if (p.a.isTrigger || p.b.isTrigger)
			{
				p.a.gameObject.SendMessage("OnTrigger" + phase, p.b, SendMessageOptions.DontRequireReceiver);
				if (p.b != null && p.a != null) p.b.gameObject.SendMessage("OnTrigger" + phase, p.a, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Vector3 rv = (p.a.attachedRigidbody?.velocity ?? Vector3.zero) - (p.b.attachedRigidbody?.velocity ?? Vector3.zero);
				p.a.gameObject.SendMessage("OnCollision" + phase, new Collision { collider = p.b, relativeVelocity = rv }, SendMessageOptions.DontRequireReceiver);
				if (p.b != null && p.a != null) p.b.gameObject.SendMessage("OnCollision" + phase, new Collision { collider = p.a, relativeVelocity = -rv }, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
