// Stand-in for the Unity engine: objects, game objects, components, behaviours, coroutines and
// transforms, with the engine's null rules, life cycle and Instantiate of a whole tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = isNull(a), bn = isNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { if (o) Engine.destroyLater.Add(o); }
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object {
			GameObject go = original as GameObject ?? (original as Component).gameObject;
			GameObject clone = go.cloneTree(null, null);
			// When the object has two components of the original's type, this stub returns the
			// first on the clone, while Unity returns the copy of the very component passed in.
			return original is GameObject ? clone as T : clone.GetComponent(original.GetType()) as T;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = original as GameObject ?? (original as Component).gameObject;
			GameObject clone = go.cloneTree(position, rotation);
			return original is GameObject ? clone : clone.GetComponent(original.GetType());
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep, asset;
		public Transform transform { get; private set; }
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name, params Type[] types) {
			this.name = name;
			asset = Engine.buildingAsset > 0;
			if (!asset) Engine.objects.Add(this);
			transform = attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform()) as Transform;
			foreach (Type t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) return;
			var before = transform.GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.gameObject.activeInHierarchy).ToList();
			active = value;
			if (!value) {
				foreach (MonoBehaviour b in before) b.StopAllCoroutines();
			} else {
				Engine.wake(this);
			}
		}

		internal Component attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return AddComponent(typeof(T)) as T; }
		public Component AddComponent(Type type) {
			Component c = attach((Component)Activator.CreateInstance(type, true));
			if (c is MonoBehaviour && activeInHierarchy) Engine.wake(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

		internal IEnumerable<GameObject> tree() {
			yield return this;
			foreach (Transform child in transform.children.ToList())
				foreach (GameObject g in child.gameObject.tree()) yield return g;
		}

		internal void destroyNow() {
			foreach (GameObject g in tree().ToList()) {
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) b.StopAllCoroutines();
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				Engine.objects.Remove(g);
			}
			transform.SetParent(null, false);
		}

		internal GameObject cloneTree(Vector3? position, Quaternion? rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject root = cloneObject(null, map);
			root.name = name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) Serializer.CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (root.activeInHierarchy) Engine.wake(root);
			return root;
		}

		GameObject cloneObject(Transform parent, Dictionary<Object, Object> map) {
			int depth = Engine.buildingAsset;
			Engine.buildingAsset = 0;
			var go = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			Engine.buildingAsset = depth;
			go.active = active;
			go.layer = layer;
			map[this] = go;
			map[transform] = go.transform;
			go.transform.copyPose(transform);
			go.transform.SetParent(parent, false);
			foreach (Component c in components)
				if (!(c is Transform)) map[c] = go.attach(Serializer.NewLike(c));
			foreach (Transform child in transform.children.ToList()) child.gameObject.cloneObject(go.transform, map);
			return go;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return gameObject.tree().Where(g => includeInactive || g.activeInHierarchy)
				.SelectMany(g => g.components).OfType<T>().ToArray();
		}

		// Called on an engine component's copy made by Instantiate, to give it its own state.
		internal virtual void OnCloned() {}
	}

	public class Behaviour : Component {
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string method;
		internal bool done, endOfFrame;
		internal int readyFrame;
		internal float readyTime;

		// Runs the routine to its next yield and records what it waits for.
		internal void step() {
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) { done = true; return; }
			object wait = routine.Current;
			endOfFrame = wait is WaitForEndOfFrame;
			readyFrame = Engine.frame + (endOfFrame && !Engine.inEndOfFrame ? 0 : 1);
			readyTime = wait is WaitForSeconds w ? Time.time + w.seconds : 0;
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return start(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo m = Engine.findMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
			return start((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine start(IEnumerator routine, string method) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { routine = routine, owner = this, method = method };
			coroutines.Add(co);
			co.step();
			if (!co.done) Engine.coroutines.Add(co);
			return co;
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine co in coroutines.Where(c => c.method == methodName)) co.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		public void StopAllCoroutines() {
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear();
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void copyPose(Transform t) {
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
			if (this is RectTransform rt) rt.sizeDelta = ((RectTransform)t).sizeDelta;
		}

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public Transform root { get { return parentTr == null ? this : parentTr.root; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays = true) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			// Only world position and rotation are kept here; Unity also changes localScale so the
			// world scale stays the same.
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
			if (!wasActive && gameObject.activeInHierarchy) Engine.wake(gameObject);
		}

		public Vector3 lossyScale {
			get {
				Vector3 s = parentTr == null ? Vector3.one : parentTr.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}

		public Vector3 position {
			get { return parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
			set {
				if (parentTr == null) { localPosition = value; return; }
				Vector3 p = Quaternion.Inverse(parentTr.rotation) * (value - parentTr.position);
				Vector3 s = parentTr.lossyScale;
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}

		public Quaternion rotation {
			get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
			set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

	}

	public sealed class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition {
			// Here this is just the x and y of localPosition; Unity measures it from the anchor
			// reference point, which this stub does not model.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}

	// Instantiate's copy of a component: scripts get a fresh instance with their serialized fields
	// copied (references inside the cloned tree point at the clones); engine components are copied whole.
	static class Serializer {
		internal static Component NewLike(Component c) {
			if (c.GetType().Assembly == typeof(Object).Assembly) {
				var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
				copy.OnCloned();
				return copy;
			}
			return (Component)Activator.CreateInstance(c.GetType(), true);
		}

		internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (engine ? typeof(Object).IsAssignableFrom(f.FieldType) : serialized(f))
						f.SetValue(to, copy(f.GetValue(from), map));
				}
			}
		}

		static bool serialized(FieldInfo f) {
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		static object copy(object value, Dictionary<Object, Object> map) {
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a) {
				Array result = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) result.SetValue(copy(a.GetValue(i), map), i);
				return result;
			}
			// A null field of a [Serializable] class stays null in the copy here, while Unity's
			// serializer gives the clone a new instance.
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is string)) {
				object result = Activator.CreateInstance(value.GetType(), true);
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (serialized(f)) f.SetValue(result, copy(f.GetValue(value), map));
				return result;
			}
			// A reference to any other class, such as one without [Serializable], is shared by
			// original and clone here; Unity does not serialize such a field, so its clone keeps
			// what its own constructor set.
			return value;
		}
	}
}
