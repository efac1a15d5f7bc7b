// Stand-in for Unity's physics, written for this project and kept plain: colliders are world-space
// boxes, Raycast hits enabled non-trigger boxes, CharacterController.Move stops on them, and trigger
// enter/stay/exit are sent each fixed step from overlapping boxes. Rigidbodies only hold state;
// collisions are sent by the host (Engine.Send with a Collision).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return BoxBounds(Vector3.zero, Vector3.one); } }
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal bool Solid { get { return !destroyed && enabled && !isTrigger && gameObject.activeInHierarchy; } }

		/// <summary>The world-space box around a local box.</summary>
		internal Bounds BoxBounds(Vector3 center, Vector3 size) {
			var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++) {
				var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
			}
			return b;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return BoxBounds(center, size); } }
	}

	/// <summary>
	/// MeshCollider keeps the base bounds, a unit box at the transform, so unlike in Unity its mesh
	/// plays no part in raycasts, moves or triggers.
	/// </summary>
	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		/// <summary>The capsule's box stays upright and unturned whatever the transform's rotation, as
		/// Unity's capsule does.</summary>
		public override Bounds bounds {
			get { return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), Vector3.Scale(transform.lossyScale, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f))); }
		}

		/// <summary>Moves axis by axis (x, z, then y), stopping flush against solid boxes.</summary>
		public CollisionFlags Move(Vector3 motion) {
			var flags = CollisionFlags.None;
			var solids = Physics.Colliders().Where(c => c.Solid && c != this && !c.transform.IsChildOf(transform)).Select(c => c.bounds).ToList();
			Vector3 start = transform.position;
			foreach (int axis in new[] { 0, 2, 1 }) {
				float d = motion[axis];
				if (d == 0f) continue;
				Bounds from = bounds;
				Bounds to = from;
				Vector3 step = Vector3.zero;
				step[axis] = d;
				to.center += step;
				foreach (Bounds other in solids) {
					if (Physics.Overlap(to, other) && !Physics.Overlap(from, other)) {
						float allowed = d > 0f ? other.min[axis] - from.max[axis] : other.max[axis] - from.min[axis];
						if (Mathf.Abs(allowed) < Mathf.Abs(d)) d = allowed;
						flags |= axis == 1 ? (motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
					}
				}
				step[axis] = d;
				transform.position += step;
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
		/// <summary>Every force and torque applied, in order, for the host to read.</summary>
		public readonly List<Vector3> forces = new List<Vector3>(), torques = new List<Vector3>();
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(float x, float y, float z) { forces.Add(new Vector3(x, y, z)); }
		public void AddForce(Vector3 force) { forces.Add(force); }
		/// <summary>
		/// The position is ignored, so no torque is recorded from an off-centre force as Unity
		/// would apply.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { forces.Add(force); }
		public void AddTorque(Vector3 torque) { torques.Add(torque); }
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collision {
		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Collision(Collider collider, Vector3 relativeVelocity) {
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
		}
	}

	public static class Physics {
		internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		/// <summary>Rigidbody collisions are not simulated here, so there is nothing for layers to turn off.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {}

		internal static IEnumerable<Collider> Colliders() {
			return Engine.objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>());
		}

		internal static bool Overlap(Bounds a, Bounds b) {
			const float skin = 1e-4f;
			for (int i = 0; i < 3; i++) {
				if (a.min[i] >= b.max[i] - skin || a.max[i] <= b.min[i] + skin) return false;
			}
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity) {
			return Raycast(origin, direction, out RaycastHit hit, maxDistance);
		}

		/// <summary>The nearest solid box along the ray; boxes holding the origin are not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity) {
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			// Unlike Unity's default query, triggers are never hit, and no layer mask is applied,
			// so the Ignore Raycast layer is not skipped.
			foreach (Collider c in Colliders().Where(c => c.Solid)) {
				Bounds b = c.bounds;
				if (b.Contains(origin)) continue;
				float near = 0f, far = float.MaxValue;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Mathf.Abs(dir[i]) < 1e-8f) {
						miss = origin[i] < b.min[i] || origin[i] > b.max[i];
					} else {
						float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
						near = Mathf.Max(near, Mathf.Min(t1, t2));
						far = Mathf.Min(far, Mathf.Max(t1, t2));
						miss = near > far;
					}
				}
				if (!miss && near <= best) {
					best = near;
					found = true;
					hitInfo = new RaycastHit { point = origin + dir * near, distance = near, collider = c };
				}
			}
			return found;
		}

		/// <summary>Sends OnTriggerEnter/Stay/Exit for trigger boxes overlapping other boxes, where one
		/// side has a Rigidbody or a CharacterController.</summary>
		internal static void SendTriggers() {
			var all = Colliders().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					// Layers are not consulted, so pairs that Unity's layer collision matrix would
					// exclude still get trigger messages.
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
					if (!(a is CharacterController || b is CharacterController || a.attachedRigidbody != null || b.attachedRigidbody != null)) continue;
					if (Overlap(a.bounds, b.bounds)) now.Add((a, b));
				}
			}
			foreach (var pair in now) {
				string message = contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Notify(pair, message);
			}
			foreach (var pair in contacts) {
				if (!now.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2)) Notify(pair, "OnTriggerExit");
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		static bool Alive(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

		static void Notify((Collider a, Collider b) pair, string message) {
			if (pair.a) Engine.Send(pair.a.gameObject, message, pair.b);
			if (pair.b) Engine.Send(pair.b.gameObject, message, pair.a);
		}
	}
}
