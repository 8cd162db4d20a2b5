// Stands in for Unity's engine API: Resources and the asset types (TextAsset, Sprite, Texture2D, Material, Shader, AudioClip).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>Root: Engine.ResourcesRoot (the "Resources" folder beside the game assembly).</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(GameObject));
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (Engine.loaded.TryGetValue(key, out var cached) && cached != null) return cached;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			Object r = null;
			if (type == typeof(GameObject) || type == typeof(Object)) r = Engine.LoadPrefab(path);
			else if (typeof(Component).IsAssignableFrom(type)) r = Engine.LoadPrefab(path).GetComponent(type);
			else if (type == typeof(TextAsset)) { var f = FindFile(path); if (f != null) r = new TextAsset(File.ReadAllBytes(f)) { name = last }; }
			else if (type == typeof(Sprite)) r = new Sprite { name = last };
			else if (type == typeof(Texture2D) || type == typeof(Texture)) r = new Texture2D(2, 2) { name = last };
			else if (type == typeof(AudioClip)) r = new AudioClip { name = last };
			else if (type == typeof(Material)) r = new Material((Shader)null) { name = last };
			if (r != null) Engine.loaded[key] = r;
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object { var r = Load<T>(path); return r == null ? new T[0] : new[] { r }; }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
		public static void UnloadAsset(Object asset) { }

		/// <summary>A file named path (with or without its own extension) under the root.</summary>
		static string FindFile(string path)
		{
			var full = Path.Combine(Engine.ResourcesRoot, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes => data;
		public string text
		{
			get
			{
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void SetPixel(int x, int y, Color c) { }
		public Color GetPixel(int x, int y) => Color.white;
		public void Apply() { }
		public bool LoadImage(byte[] data) => true;
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect = new Rect(0, 0, 100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public float pixelsPerUnit = 100;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
	}
	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
	}
	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
		public Shader shader;
		public Texture mainTexture;
		public int renderQueue;
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
		public void SetInt(string name, int value) => props[name] = (float)value;
		public int GetInt(string name) => (int)GetFloat(name);
		public bool HasProperty(string name) => true;
	}
	public class AudioClip : Object
	{
		public float length = 1f;
		public int samples = 44100, channels = 1, frequency = 44100;
	}
}
