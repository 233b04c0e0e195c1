// Stand-in for the game engine's physics (UnityEngine), kept plain: colliders are axis-aligned boxes,
// rigidbodies integrate gravity and velocity in the fixed step, raycasts test the boxes, and overlaps
// send OnTrigger*/OnCollision* messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Vector2 lightmapCoord;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision {
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}
	public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Changes velocity at once instead of building up the force until the next fixed step, as
		/// the engine does.
		/// </summary>
		public void AddForce(Vector3 f) { velocity += f / mass * Time.fixedDeltaTime; }
	}

	public class Collider : Component {
		[SerializeField] internal bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		/// <summary>
		/// The box is scaled but never rotated, so a rotated collider keeps an unrotated box,
		/// whereas in Unity bounds encloses the rotated shape.
		/// </summary>
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(LocalCenter), size);
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
		public bool Raycast(Ray ray, out RaycastHit hit, float distance) {
			hit = new RaycastHit();
			float d;
			if (!bounds.IntersectRay(ray, out d) || d > distance) return false;
			hit.distance = d; hit.point = ray.GetPoint(d); hit.collider = this;
			hit.normal = Physics.FaceNormal(bounds, hit.point);
			return true;
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override Vector3 LocalSize { get { return size; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}
	/// <summary>
	/// With no mesh, this collider is a unit box scaled by its transform, unlike Unity, which uses
	/// the mesh's shape.
	/// </summary>
	public class MeshCollider : Collider { }
	/// <summary>
	/// Tested as the box around the sphere, as the capsule below is too, so rays and overlaps also
	/// hit its corners, unlike Unity's true sphere and capsule shapes.
	/// </summary>
	public class SphereCollider : Collider {
		public Vector3 center; public float radius = 0.5f;
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}
	public class CapsuleCollider : Collider {
		public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1;
		internal override Vector3 LocalSize { get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return s; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() {
			gravity = new Vector3(0, -9.81f, 0);
			touching.Clear();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction), distance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		/// <summary>
		/// Trigger colliders are always skipped and the hits come back sorted by distance, whereas
		/// in Unity rays hit triggers by default and RaycastAll gives its hits in no set order.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Active()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, distance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		internal static Vector3 FaceNormal(Bounds b, Vector3 p) {
			Vector3 d = p - b.center, e = b.extents;
			int axis = 0; float best = -1;
			for (int i = 0; i < 3; i++) {
				float r = e[i] > 1e-6f ? Math.Abs(d[i]) / e[i] : 0;
				if (r > best) { best = r; axis = i; }
			}
			Vector3 n = Vector3.zero; n[axis] = Math.Sign(d[axis]) == 0 ? 1 : Math.Sign(d[axis]);
			return n;
		}
		static IEnumerable<Collider> Active() {
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabledValue);
		}

		/// <summary>The fixed step: gravity and velocity, fixed joints, then overlap messages.</summary>
		internal static void Step(float dt) {
			// A fixed joint here copies the held body's position from the joint's transform each
			// step and zeroes its velocity, rather than being solved as a constraint by the
			// engine.
			FixedJoint[] joints = Object.FindObjectsOfType<FixedJoint>().Where(j => j.connectedBody).ToArray();
			foreach (FixedJoint j in joints.Where(j => j.heldBody != j.connectedBody)) {
				j.heldBody = j.connectedBody;
				j.heldOffset = j.transform.InverseTransformPoint(j.connectedBody.position);
			}
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) {
				if (r.isKinematic) continue;
				if (r.useGravity) r.velocity += gravity * dt;
				if (r.drag > 0) r.velocity *= Math.Max(0f, 1f - r.drag * dt);
				Vector3 v = r.velocity;
				if ((r.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((r.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((r.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				r.transform.position += v * dt;
			}
			foreach (FixedJoint j in joints) {
				j.connectedBody.position = j.transform.TransformPoint(j.heldOffset);
				j.connectedBody.velocity = Vector3.zero;
			}
			Collider[] all = Active().ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb && ra != null) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					bool trigger = a.isTrigger || b.isTrigger;
					string phase = touching.Contains((a, b)) ? "Stay" : "Enter";
					Notify(a, b, trigger, phase);
					if (!trigger) Separate(a, b, ra, rb);
				}
			}
			foreach ((Collider, Collider) pair in touching) {
				if (now.Contains(pair) || !pair.Item1 || !pair.Item2) continue;
				Notify(pair.Item1, pair.Item2, pair.Item1.isTrigger || pair.Item2.isTrigger, "Exit");
			}
			touching.Clear();
			touching.UnionWith(now);
		}
		static void Notify(Collider a, Collider b, bool trigger, string phase) {
			if (trigger) {
				EngineHost.Send(a.gameObject, "OnTrigger" + phase, b);
				if (a) EngineHost.Send(b.gameObject, "OnTrigger" + phase, a);
			} else {
				Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
				Vector3 rel = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero);
				Vector3 p = a.bounds.ClosestPoint(b.bounds.center);
				ContactPoint[] ab = { new ContactPoint { point = p, normal = Physics.FaceNormal(b.bounds, p), thisCollider = a, otherCollider = b } };
				ContactPoint[] ba = { new ContactPoint { point = p, normal = -ab[0].normal, thisCollider = b, otherCollider = a } };
				EngineHost.Send(a.gameObject, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = rel, contacts = ab });
				if (b) EngineHost.Send(b.gameObject, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = -rel, contacts = ba });
			}
		}
		// Pushes a moving body out of a solid box along the shallowest axis and stops it there.
		static void Separate(Collider a, Collider b, Rigidbody ra, Rigidbody rb) {
			// Only one body is pushed, and only its velocity into the other box is zeroed, with no
			// bounce or friction, whereas Unity resolves contacts between two dynamic bodies by
			// moving both.
			Rigidbody mover = ra && !ra.isKinematic ? ra : rb && !rb.isKinematic ? rb : null;
			if (mover == null) return;
			Collider self = mover == ra ? a : b, other = mover == ra ? b : a;
			Bounds s = self.bounds, o = other.bounds;
			Vector3 d = s.center - o.center;
			int axis = -1; float depth = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float pen = s.extents[i] + o.extents[i] - Math.Abs(d[i]);
				if (pen < depth) { depth = pen; axis = i; }
			}
			if (axis < 0 || depth <= 0) return;
			Vector3 push = Vector3.zero; push[axis] = (d[axis] >= 0 ? 1 : -1) * depth;
			mover.transform.position += push;
			Vector3 v = mover.velocity;
			if (v[axis] * push[axis] < 0) { v[axis] = 0; mover.velocity = v; }
		}
	}
}
