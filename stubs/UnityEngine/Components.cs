// Stands in for Unity's engine API: Camera, Animator and 2D physics (rough shapes, trigger messages each frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic over the fixed Screen size; rotation is honoured, perspective is not.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		/// <summary>The enabled camera tagged "MainCamera" (else the first enabled one).</summary>
		public static Camera main => FindObjectsOfType<Camera>().OrderByDescending(c => c.CompareTag("MainCamera")).FirstOrDefault(c => c.enabled);
		public float aspect => (float)Screen.width / Screen.height;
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
	}

	/// <summary>Keeps its state; fires the events Engine.RegisterAnimationEvent lists.</summary>
	public class Animator : Behaviour
	{
		internal string state = "";
		public void Play(string stateName) { state = stateName; Engine.AnimationFired(this, stateName); }
		public void SetTrigger(string name) => Engine.AnimationFired(this, name);
		/// <summary>
		/// Ignored here; in Unity it sets an animator parameter that can drive transitions.
		/// </summary>
		public void SetBool(string name, bool value) { }
	}

	public enum CollisionDetectionMode2D { Continuous }

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float gravityScale = 1, mass = 1, drag;
		public CollisionDetectionMode2D collisionDetectionMode;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal virtual Vector2 HalfSize => new Vector2(0.5f, 0.5f);
	}
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; internal override Vector2 HalfSize => new Vector2(radius, radius); }
	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; internal override Vector2 HalfSize => size / 2; }
	/// <summary>A placeholder polygon is a 1-unit box; set points give their bounding box.</summary>
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		internal override Vector2 HalfSize
		{
			get
			{
				if (points == null || points.Length == 0) return new Vector2(0.5f, 0.5f);
				return new Vector2(points.Max(p => Math.Abs(p.x)), points.Max(p => Math.Abs(p.y)));
			}
		}
	}

	public static class Physics2D
	{
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		internal static (Vector2 c, Vector2 h, float r) Shape(Collider2D col)
		{
			var t = col.transform; var s = t.lossyScale;
			var c = (Vector2)t.TransformPoint(col.offset);
			var h = Vector2.Scale(col.HalfSize, new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
			return (c, h, col is CircleCollider2D ? Math.Max(h.x, h.y) : -1);
		}

		static bool Overlap(Collider2D a, Collider2D b)
		{
			var (ca, ha, ra) = Shape(a); var (cb, hb, rb) = Shape(b);
			if (ra >= 0 && rb >= 0) return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
			// Boxes are compared as axis-aligned, so the transform's rotation is ignored, unlike
			// Unity's physics, which turns colliders with their transform.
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
					// Neither side needs a Rigidbody2D here, unlike Unity, where a trigger message
					// needs one on at least one of the two colliders; OnTriggerStay2D is never
					// sent.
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
	}
}
