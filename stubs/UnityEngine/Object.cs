// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, coroutines), written for this project so its scripts run outside Unity.
// Only the members the scripts call, plus what a host needs; the frame loop lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		string objectName = "";

		public string name {
			get { return this is Component c && c.gameObject is GameObject g ? g.objectName : objectName; }
			set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o == null); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			if (obj != null) Engine.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// Unity's DontDestroyOnLoad works only on root objects or their components and warns
			// for a child; this stub instead marks the child's root.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (!go.destroyed && go.activeInHierarchy) {
					T found = go.GetComponent<T>();
					if (found != null) return found;
				}
			}
			return null;
		}

		/// <summary>Clones a GameObject (or a component's GameObject) with its children and components;
		/// references into the cloned hierarchy are pointed at the copies.</summary>
		public static T Instantiate<T>(T original) where T : Object {
			// A null original, or an Object that is neither a GameObject nor a Component, ends in
			// a NullReferenceException here; Unity throws ArgumentException for null and can clone
			// other Object types.
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = source.CloneInto(null, map);
			foreach (var pair in map) {
				if (pair.Value is MonoBehaviour mb) RemapFields(mb, map);
			}
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			copy.name = source.name + "(Clone)";
			Engine.WakeTree(copy, false);
			return (T) map[original];
		}

		/// <summary>
		/// Every instance field is remapped, serialized or not, but only plain Object fields and
		/// Object arrays; references inside lists or nested objects keep pointing at the original,
		/// where Unity remaps those too.
		/// </summary>
		static void RemapFields(object target, Dictionary<Object, Object> map) {
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(target);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) {
						f.SetValue(target, mapped);
					} else if (value is Object[] array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())) {
						Array copy = Array.CreateInstance(f.FieldType.GetElementType(), array.Length);
						for (int i = 0; i < array.Length; i++) {
							copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object m) ? m : array[i], i);
						}
						f.SetValue(target, copy);
					}
				}
			}
		}
	}

	public class Component : Object {
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		/// <summary>Called on a component copy made by Instantiate (a MemberwiseClone), to give it its own state.</summary>
		internal virtual void AfterClone() {}
		internal Component CloneFor(GameObject target) {
			// MemberwiseClone copies every field, private and non-serialized ones included, and
			// shares reference-type fields such as lists with the original unless an AfterClone
			// override replaces them; Unity copies only serialized fields.
			var copy = (Component) MemberwiseClone();
			copy.owner = target;
			copy.AfterClone();
			return copy;
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && mb.awoken && owner.activeInHierarchy) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine co in Engine.coroutines) {
				if (co.owner == this) co.done = true;
			}
		}

		public void Invoke(string methodName, float time) {
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time });
		}
	}

	public class YieldInstruction {}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine: advanced once a frame by the engine, after Update.</summary>
	public class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeAt;
		int lastFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready() {
			if (done || lastFrame == Time.frameCount) return false;
			if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
			if (waitingFor is Coroutine co) return co.done;
			if (waitingFor is AsyncOperation op) return op.isDone;
			return true;
		}

		internal void Advance() {
			lastFrame = Time.frameCount;
			while (stack.Count > 0) {
				bool more;
				try {
					more = stack.Peek().MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					continue;
				}
				waitingFor = stack.Peek().Current;
				if (waitingFor is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) {
			this.name = name;
			transform = new Transform { owner = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			var before = transform.Tree().Where(t => t.gameObject.activeInHierarchy).ToList();
			active = value;
			if (value) {
				Engine.WakeTree(this, true);
			} else {
				foreach (Transform t in before) {
					foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
						if (mb.enabled && mb.awoken) Engine.Send(mb, "OnDisable");
						foreach (Coroutine co in Engine.coroutines) {
							if (co.owner == mb) co.done = true;
						}
					}
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			var c = (Component) Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.Added(mb);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found && !c.destroyed) return found;
			}
			return default(T);
		}
		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}
		public T[] GetComponents<T>() {
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}
		public T GetComponentInChildren<T>() {
			return GetComponentsInChildren<T>().FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}

		public static GameObject Find(string name) {
			// Unity's GameObject.Find also accepts a hierarchy path with '/' separators; this stub
			// compares the whole name only.
			return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindGameObjectWithTag(string tag) {
			// Any tag string is accepted here, and an undefined tag gives null (or an empty array
			// below), where Unity throws a UnityException.
			return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components) {
				if (c is Transform || c.destroyed) continue;
				Component cc = c.CloneFor(copy);
				if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.CloneInto(copy.transform, map);
			}
			return copy;
		}
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Unity refuses a new parent that is this transform or one of its descendants; this stub
		/// makes no such check.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true) {
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }
		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }

		public bool IsChildOf(Transform other) {
			for (Transform t = this; t != null; t = t.parentTransform) if (t == other) return true;
			return false;
		}
		/// <summary>
		/// Unity's Transform.Find also takes a '/'-separated path; this stub matches only a direct
		/// child's exact name.
		/// </summary>
		public Transform Find(string childName) { return children.FirstOrDefault(t => t.name == childName); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		/// <summary>This transform and every descendant, depth first.</summary>
		internal IEnumerable<Transform> Tree() {
			yield return this;
			foreach (Transform child in children.ToArray()) {
				foreach (Transform t in child.Tree()) yield return t;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) {}
	}
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) {}
	}

	public class UnityException : Exception { public UnityException(string message = null) : base(message) {} }
	public class MissingReferenceException : Exception { public MissingReferenceException(string message = null) : base(message) {} }
	public class UnassignedReferenceException : Exception { public UnassignedReferenceException(string message = null) : base(message) {} }
	public class MissingComponentException : Exception { public MissingComponentException(string message = null) : base(message) {} }
}
