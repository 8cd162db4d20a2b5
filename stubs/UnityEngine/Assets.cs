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
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text
		{
			get
			{
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	public class Texture : Object { }
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }
	public class Sprite : Object { }
	/// <summary>
	/// This never returns null, unlike Unity's Shader.Find, which gives null for a shader name it
	/// does not know.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
	public class Material : Object
	{
		public Material(Shader shader) { name = shader?.name ?? "Material"; }
		public void SetFloat(string name, float value) { }
	}
	public class AudioClip : Object { public float length = 1f; }
}
