// Stands in for Unity's engine API: Camera, Animator and 2D physics (rough shapes, trigger messages each frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary>Orthographic over the fixed Screen size; rotation is honoured, perspective is not.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public int cullingMask = -1;
		public static Camera main => FindObjectsOfType<Camera>().OrderByDescending(c => c.CompareTag("MainCamera")).FirstOrDefault(c => c.enabled);
		public static Camera current => main;
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var local = new Vector3((p.x / Screen.width * 2 - 1) * orthographicSize * aspect, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (l.y / orthographicSize + 1) / 2 * Screen.height, l.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime, length;
		public bool IsName(string name) => state == name;
	}

	/// <summary>Keeps state, triggers, bools and numbers; fires the events Engine.RegisterAnimationEvent lists.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1;
		public bool applyRootMotion;
		public Object runtimeAnimatorController;
		string state = "";
		float stateStart;
		readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public string currentState => state;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) { state = stateName; stateStart = Time.time; Engine.AnimationFired(this, stateName); }
		public void CrossFade(string stateName, float duration, int layer = -1) => Play(stateName, layer);
		public void SetTrigger(string name) { triggers.Add(name); Engine.AnimationFired(this, name); }
		public void ResetTrigger(string name) => triggers.Remove(name);
		public bool IsTriggerSet(string name) => triggers.Contains(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public static int StringToHash(string name) => name.GetHashCode();
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, normalizedTime = Time.time - stateStart, length = 1 };
		public void Rebind() { triggers.Clear(); parameters.Clear(); state = ""; }
		public void Update(float deltaTime) { }
	}

	public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public bool isKinematic, simulated = true, freezeRotation;
		public float gravityScale = 1, mass = 1, drag, angularDrag = 0.05f, angularVelocity, rotation;
		public Vector2 velocity;
		public CollisionDetectionMode2D collisionDetectionMode;
		public RigidbodyType2D bodyType { get => isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; set => isKinematic = value != RigidbodyType2D.Dynamic; }
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
		public void MovePosition(Vector2 p) => position = p;
		public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0, 0, angle);
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => velocity += f / Math.Max(mass, 1e-4f);
		public void Sleep() { }
		public void WakeUp() { }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger, usedByEffector;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal virtual Vector2 HalfSize => new Vector2(0.5f, 0.5f);
		public Bounds bounds { get { var s = Physics2D.Shape(this); return new Bounds(s.c, new Vector3(s.h.x * 2, s.h.y * 2, 0)); } }
		public bool OverlapPoint(Vector2 p) { var s = Physics2D.Shape(this); return Math.Abs(p.x - s.c.x) <= s.h.x && Math.Abs(p.y - s.c.y) <= s.h.y; }
		public bool IsTouching(Collider2D other) => Physics2D.Overlap(this, other);
	}
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; internal override Vector2 HalfSize => new Vector2(radius, radius); }
	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; internal override Vector2 HalfSize => size / 2; }
	/// <summary>A placeholder polygon is a 1-unit box; set points give their bounding box.</summary>
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		public int pathCount = 1;
		public void SetPath(int index, Vector2[] path) { if (index == 0) points = path; }
		public Vector2[] GetPath(int index) => points;
		internal override Vector2 HalfSize
		{
			get
			{
				if (points == null || points.Length == 0) return new Vector2(0.5f, 0.5f);
				return new Vector2(points.Max(p => Math.Abs(p.x)), points.Max(p => Math.Abs(p.y)));
			}
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size / 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		internal static (Vector2 c, Vector2 h, float r) Shape(Collider2D col)
		{
			var t = col.transform; var s = t.lossyScale;
			var c = (Vector2)t.TransformPoint(col.offset);
			var h = Vector2.Scale(col.HalfSize, new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
			return (c, h, col is CircleCollider2D ? Math.Max(h.x, h.y) : -1);
		}

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			var (ca, ha, ra) = Shape(a); var (cb, hb, rb) = Shape(b);
			if (ra >= 0 && rb >= 0) return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
			if (ra < 0 && rb < 0) return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
			if (ra < 0) { (ca, cb, ha, hb, ra, rb) = (cb, ca, hb, ha, rb, ra); }
			var q = new Vector2(Mathf.Clamp(ca.x, cb.x - hb.x, cb.x + hb.x), Mathf.Clamp(ca.y, cb.y - hb.y, cb.y + hb.y));
			return (q - ca).sqrMagnitude < ra * ra;
		}

		/// <summary>Sends OnTriggerEnter2D / OnTriggerExit2D between live colliders where one side is a trigger.</summary>
		internal static void Step()
		{
			var cols = Object.FindObjectsOfType<Collider2D>().Where(c => c.live).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					var a = cols[i]; var b = cols[j];
					if (a.go == b.go || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(key);
					if (!contacts.Contains(key)) Send(key, "OnTriggerEnter2D");
				}
			foreach (var k in contacts) if (!now.Contains(k) && k.Item1 != null && k.Item2 != null) Send(k, "OnTriggerExit2D");
			contacts = now;
		}

		static void Send((Collider2D a, Collider2D b) k, string message)
		{
			if (k.a != null && k.b != null) Engine.SendToObject(k.a.go, message, k.b);
			if (k.a != null && k.b != null) Engine.SendToObject(k.b.go, message, k.a);
		}

		internal static void Reset() => contacts.Clear();

		public static Collider2D OverlapPoint(Vector2 p) => Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.live && c.OverlapPoint(p));
		public static Collider2D[] OverlapPointAll(Vector2 p) => Object.FindObjectsOfType<Collider2D>().Where(c => c.live && c.OverlapPoint(p)).ToArray();
	}
}
