// Stands in for Unity's engine API: the frame loop, lifecycle messages, coroutines, cloning and prefabs (driven by Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Drives the simulated frames; the one non-Unity entry point of the stand-in.</summary>
	public static class Engine
	{
		public static float FrameSeconds = 1f / 30f;
		public static bool QuitRequested { get; internal set; }
		/// <summary>Called with the build index when the game loads a level (additive or not); the host builds it.</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Called with each blank placeholder component Instantiate adds, before it wakes; the host adds what the prefabs hold beside it.</summary>
		public static Action<Component> PlaceholderAdded;
		public static string[] SceneNames = { "Loading", "Main" };
		public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static List<GameObject> objects = new List<GameObject>();
		internal static int building;
		internal class Invocation { public MonoBehaviour mb; public string method; public float at, repeat; }
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static Dictionary<string, Action<GameObject>> prefabSetups = new Dictionary<string, Action<GameObject>>();
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static Dictionary<string, List<(string method, float delay)>> animEvents = new Dictionary<string, List<(string, float)>>();
		static List<(float at, GameObject go, string method)> pendingAnim = new List<(float, GameObject, string)>();
		/// <summary>Answers of platform services, delivered on the next frame as the platform's would be.</summary>
		internal static List<Action> nextFrame = new List<Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static Dictionary<string, Type> typesByName;

		/// <summary>Runs one frame: destroys asked for between frames, OnApplicationPause(false) and Start, platform callbacks, Update, Invoke, coroutines, animation events, LateUpdate, triggers, OnGUI, destroys.</summary>
		public static void Step()
		{
			ProcessDestroys();
			Time.Advance(FrameSeconds);
			Input.BeginFrame();
			var live = objects.Where(g => g.Live).ToArray();
			foreach (var b in Behaviours(live)) if (!b.started) { b.started = true; Message(b, "OnApplicationPause", false); Message(b, "Start"); }
			foreach (var a in nextFrame.ToArray()) { nextFrame.Remove(a); a(); }
			foreach (var b in Behaviours(live)) if (b.started) Message(b, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (var a in pendingAnim.Where(p => p.at <= Time.unscaledTime).ToArray())
			{
				pendingAnim.Remove(a);
				if (a.go != null) SendToObject(a.go, a.method, null);
			}
			foreach (var b in Behaviours(live)) if (b.started) Message(b, "LateUpdate");
			Physics2D.Step();
			GUI.BeginFrame();
			foreach (var b in Behaviours(live)) if (b.started) Message(b, "OnGUI");
			ProcessDestroys();
			Input.EndFrame();
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject[] gos)
		{
			foreach (var g in gos)
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b && b.live && !b.destroyed && g.Live) yield return b;
		}

		/// <summary>Steps frames for that much unscaled time; stops early once Application.Quit was called.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - FrameSeconds * 0.5f && !QuitRequested; t += FrameSeconds) Step();
		}

		/// <summary>Destroys every object and clears all engine state (for tests).</summary>
		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (g.tr.parent == null) DestroyNow(g);
			objects.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); loaded.Clear(); pendingAnim.Clear(); nextFrame.Clear();
			QuitRequested = false;
			Time.Reset(); Input.Reset(); Physics2D.Reset(); Application.Reset(); Social.Reset(); PlayerPrefs.Reset(); UTNotifications.Manager.Relaunch();
		}

		/// <summary>Resources.Load&lt;GameObject&gt;(resourcesPath) yields a prefab named after the path's last part, built by setup.</summary>
		public static void RegisterPrefab(string resourcesPath, Action<GameObject> setup) { prefabSetups[resourcesPath] = setup; loaded.Remove("GameObject:" + resourcesPath); }

		/// <summary>After Animator.SetTrigger(name) or Play(name), sends method to the animator's object after delay unscaled seconds.</summary>
		public static void RegisterAnimationEvent(string triggerOrState, string method, float delay = 0.5f)
		{
			if (!animEvents.TryGetValue(triggerOrState, out var l)) animEvents[triggerOrState] = l = new List<(string, float)>();
			l.Add((method, delay));
		}

		internal static void AnimationFired(Animator a, string name)
		{
			if (animEvents.TryGetValue(name, out var l))
				foreach (var (m, d) in l) pendingAnim.Add((Time.unscaledTime + d, a.gameObject, m));
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).ToArray();
				if (ms.Length > 0) m = ms[0];
			}
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message by name (private included); exceptions are logged and the frame goes on.</summary>
		internal static bool Message(Component c, string name, object arg = null)
		{
			var m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			try
			{
				var ps = m.GetParameters();
				var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }, null);
				// Any message that returns an IEnumerator is started as a coroutine here; in Unity
				// only some messages, such as Start, may be coroutines, and an Update written that
				// way is rejected.
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (Exception ex) { Debug.LogException(ex, c); }
			return true;
		}

		internal static bool SendToObject(GameObject g, string name, object arg)
		{
			bool any = false;
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) any |= Message(c, name, arg);
			return any;
		}

		// ---- lifecycle ----
		internal static Component AddComponent(GameObject g, Type type, bool wake)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(g.tr is RectTransform)) SwapToRect(g);
				return g.tr;
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Cannot add component of type " + type); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0, wake);
			if (type.Namespace == "UnityEngine.UI" && !(g.tr is RectTransform)) SwapToRect(g);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			if (wake && g.Live)
			{
				c.awoken = true;
				Message(c, "Awake");
				if (c is Behaviour b && b.enabled && g.Live && !b.live && !b.destroyed) { b.live = true; Message(b, "OnEnable"); }
			}
			return c;
		}

		internal static void SwapToRect(GameObject g)
		{
			var old = g.tr; var rt = new RectTransform { go = g, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, _parent = old._parent };
			if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (var ch in rt.children) ch._parent = rt;
			old.children = new List<Transform>(); old._parent = null; old.destroyed = true;
			g.tr = rt; g.comps[0] = rt;
		}

		internal static void Activate(GameObject g)
		{
			if (!g.Live) return;
			foreach (var c in g.comps.ToArray())
			{
				if (c.destroyed || !g.Live) continue;
				if (!c.awoken) { c.awoken = true; Message(c, "Awake"); }
				if (c is Behaviour b && b.enabled && !b.live && !b.destroyed && g.Live) { b.live = true; Message(b, "OnEnable"); }
			}
			foreach (var ch in g.tr.children.ToArray()) Activate(ch.go);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (var c in g.comps.ToArray())
				if (c is Behaviour b && b.live)
				{
					b.live = false;
					if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
					Message(b, "OnDisable");
				}
			foreach (var ch in g.tr.children.ToArray()) Deactivate(ch.go);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			destroys.Add((obj, Time.time + t));
		}

		static void ProcessDestroys()
		{
			for (int round = 0; round < 10; round++)
			{
				var due = destroys.Where(d => d.at <= Time.time + 1e-5f).ToArray();
				if (due.Length == 0) return;
				foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				if (g.Live) Deactivate(g);
				Kill(g);
				g.tr._parent?.children.Remove(g.tr);
				g.tr._parent = null;
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				if (c is Behaviour b && b.live) { b.live = false; Message(b, "OnDisable"); }
				KillComponent(c);
				c.go.comps.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) KillComponent(c);
			foreach (var ch in g.tr.children.ToArray()) Kill(ch.go);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.awoken) Message(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.mb == (object)mb); }
		}

		/// <summary>Unity's non-additive level load: everything not kept by DontDestroyOnLoad goes.</summary>
		internal static void DestroyScene()
		{
			foreach (var g in objects.ToArray()) if (g.tr.parent == null && !g.keepOnLoad) DestroyNow(g);
		}

		// ---- invoke and coroutines ----
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time + 1e-4f < i.at) continue;
				if (i.mb == null) { invokes.Remove(i); continue; }
				if (i.repeat < 0) invokes.Remove(i); else i.at += Math.Max(i.repeat, 1e-4f);
				Message(i.mb, i.method);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!mb.go.Live) { Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = mb, Root = routine, started = Time.frameCount };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines) if (c.owner == (object)mb && !c.done && which(c)) c.done = true;
		}

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.started == Time.frameCount) continue;
				if (c.owner.destroyed) { c.done = true; continue; }
				if (c.waitFor != null) { if (!c.waitFor.done) continue; c.waitFor = null; }
				if (Time.time + 1e-4f < c.until) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			c.until = 0;
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, c.owner); c.done = true; return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
				switch (top.Current)
				{
					case IEnumerator e: c.stack.Push(e); continue;
					case Coroutine w: c.waitFor = w; return;
					case WaitForSeconds w: c.until = Time.time + w.seconds; return;
					// Any other yielded value waits exactly one frame; in Unity a yielded
					// WaitForEndOfFrame resumes later in the same frame and a yielded
					// AsyncOperation waits until the operation completes.
					default: return;
				}
			}
		}

		// ---- prefabs and cloning ----
		internal static GameObject LoadPrefab(string path)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			building++;
			try
			{
				var g = new GameObject(last);
				if (prefabSetups.TryGetValue(path, out var setup)) { setup(g); return g; }
				if (path.Contains("UI/")) SwapToRect(g);
				// A path with no registered setup still yields an object, carrying a component
				// whose type name matches the path's last part (case-insensitively if no exact
				// match), where Unity's Resources.Load returns null for a missing asset.
				var t = FindType(last);
				if (t != null) AddComponent(g, t, false);
				return g;
			}
			finally { building--; }
		}

		static Type FindType(string name)
		{
			if (typesByName == null)
			{
				typesByName = new Dictionary<string, Type>();
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] ts; try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
					foreach (var t in ts)
						if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.Namespace?.StartsWith("UnityEngine") != true)
							typesByName.TryAdd(t.Name, t);
				}
			}
			if (typesByName.TryGetValue(name, out var r)) return r;
			return typesByName.Values.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			bool act = src.self;
			root.self = false;
			foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			if (parent != null) root.tr.SetParent(parent, worldStays);
			if (place.HasValue) { root.tr.position = place.Value.pos; root.tr.rotation = place.Value.rot; }
			Fill(root, new HashSet<Type>());
			root.self = act;
			if (root.Live) Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.self = src.self;
			map[src] = g;
			if (src.tr is RectTransform srt) { SwapToRect(g); ((RectTransform)g.tr).CopyRect(srt); }
			g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
			map[src.tr] = g.tr;
			foreach (var c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g; g.comps.Add(n); map[c] = n;
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
			}
			foreach (var ch in src.tr.children)
			{
				var cg = CloneTree(ch.go, map);
				cg.tr._parent = g.tr; g.tr.children.Add(cg.tr);
			}
			return g;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
		}

		static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized;

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in Fields(src.GetType()))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				var fresh = f.GetValue(dst);
				// Value-type fields are copied whether serialized or not, and a non-serialized
				// reference field is copied when the new instance left it null; Unity's
				// Instantiate copies only serialized fields, so the others keep their initial
				// values.
				if (!f.FieldType.IsValueType && fresh != null && !Serialized(f)) continue;
				var v = f.GetValue(src);
				if (v != null && fresh != null && !(v is Object) && !(v is string) && !(v is ICollection) && !v.GetType().IsValueType && !v.GetType().IsSerializable) continue;
				f.SetValue(dst, Copy(v, map, depth));
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: case Delegate _: return v;
				case Array a:
					var na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsPrimitive) for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) nl.Add(Copy(e, map, depth + 1));
					return nl;
				case IDictionary d when v.GetType().IsGenericType:
					var nd = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry e in d) nd[e.Key] = Copy(e.Value, map, depth + 1);
					return nd;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 6 || !t.IsSerializable || t.Namespace?.StartsWith("System") == true) return v;
			var c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			foreach (var f in Fields(t)) if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
			return c;
		}

		/// <summary>Gives every still-null serialized field of an engine type on the object and its children a blank placeholder, then wakes them if the object is live.</summary>
		public static void FillSerializedFields(GameObject go) => Fill(go, new HashSet<Type>());

		static void Fill(GameObject root, HashSet<Type> chain)
		{
			foreach (var c in root.GetComponentsInChildren<Component>(true))
				if (!(c is Transform)) FillComponent(c, chain);
		}

		static bool IsEngineRef(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour));

		static void FillComponent(Component c, HashSet<Type> chain)
		{
			bool added = chain.Add(c.GetType());
			foreach (var f in Fields(c.GetType()))
			{
				if (!Serialized(f) || f.IsInitOnly || f.IsLiteral) continue;
				var t = f.FieldType;
				var v = f.GetValue(c);
				if (v != null) continue;
				// An unassigned engine reference gets a new child placeholder here, while Unity
				// leaves such a field null.
				if (IsEngineRef(t)) { if (!chain.Contains(t) && chain.Count < 8) f.SetValue(c, Placeholder(c.go, f.Name, t, chain)); }
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t == typeof(string)) f.SetValue(c, "");
				else if (t == typeof(Material)) f.SetValue(c, new Material((Shader)null) { name = f.Name });
				else if (t == typeof(Gradient)) f.SetValue(c, new Gradient());
			}
			if (added) chain.Remove(c.GetType());
		}

		static object Placeholder(GameObject parent, string name, Type t, HashSet<Type> chain)
		{
			var g = new GameObject(name);
			g.self = false;
			if (parent.tr is RectTransform || t == typeof(RectTransform)) SwapToRect(g);
			g.tr.SetParent(parent.tr, false);
			Component comp = t == typeof(GameObject) ? null : typeof(Transform).IsAssignableFrom(t) ? g.tr : AddComponent(g, t, false);
			if (comp != null && !(comp is Transform))
			{
				foreach (var pc in g.comps.ToArray()) if (!(pc is Transform)) FillComponent(pc, chain);
				PlaceholderAdded?.Invoke(comp);
			}
			g.self = true;
			if (g.Live) Activate(g);
			return t == typeof(GameObject) ? g : (object)comp;
		}
	}
}
