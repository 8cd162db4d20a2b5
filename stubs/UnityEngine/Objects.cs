// Stands in for Unity's engine API: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Object identity follows Unity's null rule: a destroyed Object compares equal to null and
	/// converts to false. Destruction, instantiation and messages are handed to Engine. GameObjects
	/// built while Engine.building is positive become assets, stay out of Engine.objects and are
	/// skipped by FindObjectsOfType. Component lookups skip destroyed components.
	/// </summary>
	public class Object
	{
		static int nextId;
		internal bool destroyed, keepOnLoad;
		readonly int id = ++nextId;
		string _name;
		public string name
		{
			get => this is Component c ? c.go?._name : _name;
			set { if (this is Component c) c.go._name = value; else _name = value; }
		}
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => id;
		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0);
		public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
		/// <summary>
		/// Any GameObject, child or root, is marked here, while Unity applies DontDestroyOnLoad
		/// only to root GameObjects.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { if (obj is Component c) obj = c.go; if (obj != null) obj.keepOnLoad = true; }

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Instantiate(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, true, (position, rotation));

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.IsAsset) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.comps) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool asset, self = true;
		string _tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = Engine.building > 0;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			if (!asset) Engine.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => tr;
		/// <summary>
		/// Any string is accepted and null becomes Untagged, while Unity rejects tags not defined
		/// in the project.
		/// </summary>
		public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
		public bool CompareTag(string t) => _tag == t;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && (tr.parent == null || tr.parent.go.activeInHierarchy);
		internal bool IsAsset { get { for (var t = tr; t != null; t = t.parent) if (t.go.asset) return true; return false; } }
		internal bool Live => !destroyed && !IsAsset && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (self == value || destroyed) return;
			bool was = Live;
			self = value;
			bool now = Live;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(r, includeInactive); return r.ToArray(); }
		void Collect<T>(List<T> r, bool inactive)
		{
			if (!inactive && !self) return;
			foreach (var c in comps) if (c is T t && !c.destroyed) r.Add(t);
			foreach (var ch in tr.children.ToArray()) ch.go.Collect(r, inactive);
		}
		public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.parent) { var c = t.go.GetComponent<T>(); if (c != null) return c; } return default; }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, live, started;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public bool CompareTag(string t) => go.CompareTag(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go == null || !awoken || !go.Live) return;
				if (value && !live) { live = true; Engine.Message(this, "OnEnable"); }
				else if (!value && live) { live = false; Engine.Message(this, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.Root == routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { mb = this, method = methodName, at = Time.time + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { mb = this, method = methodName, at = Time.time + time, repeat = repeatRate });
	}
}
