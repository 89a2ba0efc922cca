// Stand-in for Unity's Resources: text files under the build's Resources/ folder (copied from
// src/Resources/) are found by their path without extension; anything else is a blank
// placeholder, as no asset of the game's art is written.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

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
			return Engine.BlankAsset(Path.GetFileName(path));
		}

		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = TextFile(path);
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				return type == typeof(TextAsset) ? null : Engine.BlankAsset(Path.GetFileName(path));
			}
			if (type == typeof(GameObject)) return Engine.BlankAsset(Path.GetFileName(path));
			if (typeof(Component).IsAssignableFrom(type)) return Engine.BlankAsset(Path.GetFileName(path)).GetComponent(type);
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
