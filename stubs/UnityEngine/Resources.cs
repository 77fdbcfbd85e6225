// Stand-in for Unity's Resources and TextAsset (only what the game calls): text files under StandIn.ResourcesFolder, prefabs the host registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd(); } }
		public byte[] bytes { get { return data; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) { return LoadAll(path, systemTypeInstance, false).FirstOrDefault(); }
		public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T), true); }
		// as Unity's: an Object[], whatever the type asked for
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return LoadAll(path, systemTypeInstance, true).ToArray(); }

		// one asset at path, or (folder) every asset under path
		static Object[] LoadAll(string path, Type type, bool folder)
		{
			path = path.Trim('/');
			var found = StandIn.prefabs.Where(p => folder ? p.Key.StartsWith(path + "/") || path == "" : p.Key == path).Select(p => p.Value).ToList();
			string root = StandIn.ResourcesFolder;
			// Every file under the folder except .meta files becomes a TextAsset in this stub,
			// images and sounds included, whereas Unity makes TextAssets only of text-type files
			// such as .txt, .json or .bytes and imports other files as their own asset types.
			if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(root))
				foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
					if (rel.EndsWith(".meta")) continue;
					string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					if (folder ? key.StartsWith(path + "/") || path == "" : key == path)
					{
						if (!texts.TryGetValue(file, out TextAsset t)) texts[file] = t = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
						found.Add(t);
					}
				}
			found = found.Where(type.IsInstanceOfType).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}
}
