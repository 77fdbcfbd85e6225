// Stand-in for Easy Save 3's ES3 class (only what the game calls): each file is a JSON object of keys under
// Application.persistentDataPath, written and read through Newtonsoft.Json and the ES3Type machinery.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
	const string defaultFile = "SaveFile.es3";

	public static void Save<T>(string key, T value) { Save<T>(key, value, defaultFile); }

	public static void Save<T>(string key, T value, string filePath)
	{
		JObject file = ReadFile(filePath) ?? new JObject();
		var tokens = new JTokenWriter();
		ES3Writer.Serializer.Serialize(tokens, value, typeof(T));
		// The key holds the bare value, without the __type and value wrapper that Easy Save
		// writes.
		file[key] = tokens.Token;
		File.WriteAllText(FullPath(filePath), file.ToString());
	}

	public static T Load<T>(string key) { return Load<T>(key, defaultFile); }

	public static T Load<T>(string key, string filePath)
	{
		JObject file = ReadFile(filePath);
		// A missing file also throws KeyNotFoundException here, where Easy Save throws
		// FileNotFoundException.
		if (file == null || file[key] == null)
			throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\".");
		using (JsonReader reader = file[key].CreateReader())
			return ES3Writer.Serializer.Deserialize<T>(reader);
	}

	public static bool KeyExists(string key) { return KeyExists(key, defaultFile); }

	public static bool KeyExists(string key, string filePath)
	{
		JObject file = ReadFile(filePath);
		return file != null && file[key] != null;
	}

	public static bool FileExists(string filePath) { return File.Exists(FullPath(filePath)); }

	static string FullPath(string filePath) { return Path.Combine(Application.persistentDataPath, filePath); }

	static JObject ReadFile(string filePath)
	{
		return FileExists(filePath) ? JObject.Parse(File.ReadAllText(FullPath(filePath))) : null;
	}
}
