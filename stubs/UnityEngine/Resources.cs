// Stand-in for UnityEngine.Resources: reads the files shipped with the main code from the
// Resources folder beside the assemblies; text and data files load as TextAsset. Assets that no
// file can hold (prefabs, ScriptableObjects) are put at their path by the host or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Stand-in only: the asset that Load gives for the path, as the project's Resources folder would hold it.</summary>
		public static void Add(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
			var directory = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(directory)) return null;
			var file = Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault();
			if (file == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}

		public static void UnloadAsset(Object asset) { }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data) { this.data = data; }

		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }

		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

		public byte[] bytes { get { return data; } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
