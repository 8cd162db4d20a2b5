// Stands in for Unity's engine API: coroutine yields, Time, Input, Debug, Application, PlayerPrefs, Screen, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator Root;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int started;
		internal float until;
		internal Coroutine waitFor;
		internal Coroutine() { }
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	/// <summary>Loads are done at once.</summary>
	public class AsyncOperation : YieldInstruction { }

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Follows the stepped unscaledTime rather than the wall clock, unlike Unity's
		/// realtimeSinceStartup.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
		}
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	/// <summary>Mouse and keys from the host or tests: SetMouse and PressKey take effect on the next Engine.Step.</summary>
	public static class Input
	{
		static bool pressed, down, up, nextPressed, nextDown, nextUp;
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only button 0 ever answers here; Unity also reports the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && pressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		/// <summary>Moves the mouse; a change of pressed gives GetMouseButtonDown/Up on the next frame.</summary>
		public static void SetMouse(Vector3 screenPos, bool pressed)
		{
			mousePosition = screenPos;
			if (pressed && !nextPressed) nextDown = true;
			if (!pressed && nextPressed) nextUp = true;
			nextPressed = pressed;
		}
		/// <summary>GetKeyDown(k) is true during the next frame only.</summary>
		public static void PressKey(KeyCode k) => nextKeys.Add(k);
		internal static void BeginFrame()
		{
			pressed = nextPressed; down = nextDown; up = nextUp; nextDown = nextUp = false;
			(keys, nextKeys) = (nextKeys, keys);
		}
		internal static void EndFrame() { down = up = false; keys.Clear(); }
		internal static void Reset() { EndFrame(); pressed = nextPressed = nextDown = nextUp = false; nextKeys.Clear(); mousePosition = Vector3.zero; }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		static readonly object gate = new object();
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		public static void LogException(Exception e, Object context) => LogException(e);

		static void Write(LogType type, object message, string stack = null)
		{
			string text = message?.ToString() ?? "Null";
			if (stack == null) stack = type == LogType.Log ? "" : Environment.StackTrace;
			lock (gate)
			{
				Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));
				Application.Raise(text, stack, type);
			}
		}
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish }
	public enum ThreadPriority { Normal = 2, High = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Always false, as in a built player; Unity answers true when running inside its editor.
		/// </summary>
		public static bool isEditor => false;
		/// <summary>Settable for the host and tests; a desktop player by default.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = FromCulture();
		public static string productName = "Game", companyName = "Studio";
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		/// <summary>GAME_DATA_PATH overrides the folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
				if (p != madePath) { Directory.CreateDirectory(p); madePath = p; }
				return p;
			}
		}
		static string madePath;
		/// <summary>
		/// Only logs the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }

		public static int loadedLevel { get; private set; }
		public static string loadedLevelName => loadedLevel < Engine.SceneNames.Length ? Engine.SceneNames[loadedLevel] : "";
		public static int levelCount => Engine.SceneNames.Length;
		/// <summary>
		/// An unknown scene name loads scene 0 here, since IndexOf gives -1 and Max turns that into
		/// 0; Unity logs an error and loads nothing.
		/// </summary>
		public static void LoadLevel(string name) => LoadLevel(Math.Max(0, Array.IndexOf(Engine.SceneNames, name)));
		public static void LoadLevel(int index) { Engine.DestroyScene(); loadedLevel = index; Engine.SceneBuilder?.Invoke(index); }
		public static void LoadLevelAdditive(int index) => Engine.SceneBuilder?.Invoke(index);
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { LoadLevelAdditive(index); return new AsyncOperation(); }

		static bool raising;
		internal static void Raise(string condition, string stack, LogType type)
		{
			if (raising) return;
			raising = true;
			try { logMessageReceived?.Invoke(condition, stack, type); }
			catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler failed: " + e); }
			finally { raising = false; }
		}
		internal static void Reset() { loadedLevel = 0; logMessageReceived = null; }
		static SystemLanguage FromCulture()
		{
			switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
			{
				case "es": return SystemLanguage.Spanish;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "it": return SystemLanguage.Italian;
				case "pt": return SystemLanguage.Portuguese;
				case "ru": return SystemLanguage.Russian;
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				case "zh": return SystemLanguage.Chinese;
				default: return SystemLanguage.English;
			}
		}
	}

	/// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		static string loadedFrom;
		static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, string> D
		{
			get
			{
				var f = File;
				if (data != null && loadedFrom == f) return data;
				data = new Dictionary<string, string>(); loadedFrom = f;
				if (System.IO.File.Exists(f))
					foreach (var line in System.IO.File.ReadAllLines(f))
					{
						int i = line.IndexOf('\t');
						if (i > 0) data[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
					}
				return data;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
		static void Set(string key, string v) { D[key] = v; Save(); }
		static bool Get(string key, char type, out string v) { v = null; if (!D.TryGetValue(key, out var s) || s.Length < 2 || s[0] != type) return false; v = s.Substring(2); return true; }
		public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "s:" + value);
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's', out var v) ? v : defaultValue;
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static void DeleteAll() { D.Clear(); Save(); }
		internal static void Reset() => data = null;
		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in D) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			System.IO.File.WriteAllLines(File, lines);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920 whatever the window is; Unity reports the actual screen size.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	public class PropertyAttribute : Attribute { }
	/// <summary>
	/// Both bounds are dropped; Unity's RangeAttribute keeps them as its min and max fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
}
