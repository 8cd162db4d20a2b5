// Stand-in for DarkConfig: YAML config files under Resources, loaded by path and reified into objects field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace DarkConfig
{
	[Flags]
	public enum ConfigOptions
	{
		None = 0,
		/// <summary>Dictionary entries are built fresh instead of filled into the entry already under that key.</summary>
		Clone = 1,
		/// <summary>A document key with no public field of that name is logged as a warning (and skipped).</summary>
		LogFieldNotFound = 2,
	}

	/// <summary>
	/// Loads config files from the Resources folder (Engine.ResourcesRoot). Paths are relative to it,
	/// with extension, as the callers give them ("Configs/general.bytes").
	/// </summary>
	public static class Config
	{
		public static class FileManager
		{
			/// <summary>
			/// Index read by Preload, a path under Resources. Plain text, one config path per line,
			/// written exactly as passed to Config.Load (e.g. "Configs/general.bytes"); blank lines and
			/// lines starting with '#' are skipped.
			/// </summary>
			public static string IndexFile = "index.bytes";
		}

		static readonly Dictionary<string, DocNode> docs = new Dictionary<string, DocNode>();

		/// <summary>Parses every file the index lists, then calls onDone.</summary>
		public static void Preload(Action onDone)
		{
			docs.Clear();
			string index = Path.Combine(Engine.ResourcesRoot, FileManager.IndexFile);
			if(File.Exists(index)) {
				foreach(string line in File.ReadAllLines(index)) {
					string path = line.Trim();
					if(path.Length > 0 && path[0] != '#') Doc(path);
				}
			} else {
				Debug.LogWarning("DarkConfig: no index file " + index);
			}
			if(onDone != null) onDone();
		}

		/// <summary>Runs cb on the parsed file before returning (the return value, "call again on reload", is moot: files never reload here).</summary>
		public static void Load(string path, Func<DocNode, bool> cb)
		{
			DocNode doc = Doc(path);
			if(doc != null) cb(doc);
		}

		static DocNode Doc(string path)
		{
			DocNode doc;
			if(docs.TryGetValue(path, out doc)) return doc;
			string file = Path.Combine(Engine.ResourcesRoot, path);
			if(!File.Exists(file)) {
				Debug.LogError("DarkConfig: missing config file " + file);
				return null;
			}
			var yaml = new YamlStream();
			try {
				yaml.Load(new StringReader(File.ReadAllText(file)));
			} catch(YamlException e) {
				throw new FormatException("DarkConfig: " + path + ": " + e.Message, e);
			}
			YamlNode root = yaml.Documents.Count > 0 ? yaml.Documents[0].RootNode : new YamlMappingNode();
			return docs[path] = new DocNode(root, path);
		}
	}

	/// <summary>A node of a parsed YAML file: mapping, list or scalar.</summary>
	public class DocNode
	{
		internal readonly YamlNode node;
		internal readonly string file;

		internal DocNode(YamlNode node, string file)
		{
			this.node = node;
			this.file = file;
		}

		/// <summary>The value under key in a mapping; throws KeyNotFoundException when absent.</summary>
		public DocNode this[string key] {
			get {
				var map = node as YamlMappingNode;
				if(map != null) {
					foreach(var kv in map.Children) {
						if(ConfigReifier.Key(kv.Key) == key) return new DocNode(kv.Value, file);
					}
				}
				throw new KeyNotFoundException("DarkConfig: no key '" + key + "' in " + ConfigReifier.Where(node, file));
			}
		}

		/// <summary>The key/value pairs of a mapping in file order (none for a YAML null).</summary>
		public IEnumerable<KeyValuePair<string, DocNode>> Pairs {
			get {
				if(ConfigReifier.IsNull(node)) yield break;
				foreach(var kv in ConfigReifier.Map(node, typeof(DocNode), file).Children) {
					yield return new KeyValuePair<string, DocNode>(ConfigReifier.Key(kv.Key), new DocNode(kv.Value, file));
				}
			}
		}
	}

	/// <summary>Fills objects from documents by public instance field name.</summary>
	public static class ConfigReifier
	{
		public static ConfigOptions DefaultOptions = ConfigOptions.None;

		/// <summary>
		/// Fills target's public fields from doc's keys. Keys the document lacks keep the object's
		/// values; null objects are created; arrays and lists are built anew; YAML null
		/// (~, null, empty) sets a reference to null.
		/// </summary>
		public static void Reify<T>(ref T target, DocNode doc)
		{
			target = (T)Read(typeof(T), target, doc.node, doc.file);
		}

		static object Read(Type t, object old, YamlNode n, string file)
		{
			if(IsNull(n)) return t.IsValueType ? (old ?? Activator.CreateInstance(t)) : null;
			if(t == typeof(string)) return Scalar(n, t, file);
			if(t.IsPrimitive || t.IsEnum) {
				string v = Scalar(n, t, file);
				try {
					if(t == typeof(bool)) {
						switch(v.ToLowerInvariant()) {
							case "true": case "yes": case "on": return true;
							case "false": case "no": case "off": return false;
						}
						throw new FormatException();
					}
					if(t == typeof(char)) {
						if(v.Length != 1) throw new FormatException();
						return v[0];
					}
					if(t.IsEnum) return Enum.Parse(t, v, true);
					return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
				} catch(Exception e) when(e is FormatException || e is ArgumentException || e is OverflowException) {
					throw Fail(t, n, file);
				}
			}
			if((t == typeof(Vector2) || t == typeof(Vector3)) && n is YamlSequenceNode) {
				var items = ((YamlSequenceNode)n).Children;
				var f = new float[3];
				if(items.Count < 2 || items.Count > 3) throw Fail(t, n, file);
				for(int i = 0; i < items.Count; i++) f[i] = (float)Read(typeof(float), null, items[i], file);
				return t == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f[2]);
			}
			if(t.IsArray) {
				var items = Seq(n, t, file);
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, items.Count);
				for(int i = 0; i < items.Count; i++) a.SetValue(Read(et, null, items[i], file), i);
				return a;
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				foreach(var item in Seq(n, t, file)) list.Add(Read(et, null, item, file));
				return list;
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				Type[] kvt = t.GetGenericArguments();
				var dict = (IDictionary)(old ?? Activator.CreateInstance(t));
				bool clone = (DefaultOptions & ConfigOptions.Clone) != 0;
				foreach(var kv in Map(n, t, file).Children) {
					object key = kvt[0] == typeof(string) ? Key(kv.Key) : Read(kvt[0], null, kv.Key, file);
					dict[key] = Read(kvt[1], !clone && dict.Contains(key) ? dict[key] : null, kv.Value, file);
				}
				return dict;
			}
			var map = Map(n, t, file);
			object obj = old;
			if(obj == null) {
				try { obj = Activator.CreateInstance(t); }
				catch(MissingMethodException) { throw Fail(t, n, file); }
			}
			foreach(var kv in map.Children) {
				string name = Key(kv.Key);
				FieldInfo field = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if(field == null || field.IsInitOnly) {
					if((DefaultOptions & ConfigOptions.LogFieldNotFound) != 0) {
						Debug.LogWarning("DarkConfig: " + t.Name + " has no field '" + name + "' (" + Where(kv.Key, file) + ")");
					}
					continue;
				}
				field.SetValue(obj, Read(field.FieldType, field.GetValue(obj), kv.Value, file));
			}
			return obj;
		}

		internal static bool IsNull(YamlNode n)
		{
			var s = n as YamlScalarNode;
			return n == null || (s != null && s.Style == ScalarStyle.Plain && (s.Value == "" || s.Value == "~" || s.Value == "null"));
		}

		internal static string Key(YamlNode n)
		{
			var s = n as YamlScalarNode;
			return s != null ? s.Value : n.ToString();
		}

		internal static YamlMappingNode Map(YamlNode n, Type t, string file)
		{
			var m = n as YamlMappingNode;
			if(m == null) throw Fail(t, n, file);
			return m;
		}

		static IList<YamlNode> Seq(YamlNode n, Type t, string file)
		{
			var s = n as YamlSequenceNode;
			if(s == null) throw Fail(t, n, file);
			return s.Children;
		}

		static string Scalar(YamlNode n, Type t, string file)
		{
			var s = n as YamlScalarNode;
			if(s == null) throw Fail(t, n, file);
			return s.Value;
		}

		internal static string Where(YamlNode n, string file)
		{
			return file + " line " + (n != null ? n.Start.Line.ToString() : "?");
		}

		static FormatException Fail(Type t, YamlNode n, string file)
		{
			string what = n is YamlScalarNode ? "'" + ((YamlScalarNode)n).Value + "'" : n is YamlSequenceNode ? "a list" : "a mapping";
			return new FormatException("DarkConfig: cannot read " + t.Name + " from " + what + " (" + Where(n, file) + ")");
		}
	}
}
