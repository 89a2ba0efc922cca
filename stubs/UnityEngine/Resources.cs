// Stand-in for Unity's Resources: text files under the build's Resources/ folder (copied from
// src/Resources/) are found by their path without extension; the prefabs that the code loads
// come from the host's scene table; anything else is blank, as no asset of the game's art is
// written: an untyped load of it gives a blank texture.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>The prefab at a path, or null: set by the host, which holds the scene table.</summary>
		public static Func<string, GameObject> PrefabBuilder;

		static GameObject Prefab(string path) { return PrefabBuilder?.Invoke(path); }

		static string TextFile(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
		}

		public static Object Load(string path)
		{
			string file = TextFile(path);
			if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return (Object)Prefab(path) ?? new Texture2D(1, 1) { name = Path.GetFileName(path) };
		}

		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object)) return Load(path);
			if (type == typeof(TextAsset))
			{
				string file = TextFile(path);
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			if (type == typeof(GameObject)) return Prefab(path) ?? Engine.BlankAsset(Path.GetFileName(path));
			if (typeof(Component).IsAssignableFrom(type)) return (Prefab(path) ?? Engine.BlankAsset(Path.GetFileName(path))).GetComponent(type);
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = Path.GetFileName(path);
			return o;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}

	public class TextAsset : Object
	{
		public TextAsset() { text = ""; }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}
}
