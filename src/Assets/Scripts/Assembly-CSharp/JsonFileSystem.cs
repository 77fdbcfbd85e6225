/*
 * Reads and writes JSON data files for the game through Newtonsoft.Json, resolving caller paths to
 * folders under the project's Resources directory. Saving pretty-prints the text with StringSet,
 * writes it under Resources, and writes a timestamped copy under Application.persistentDataPath.
 * Loading goes through Resources.Load, so load paths are relative to a Resources folder and have
 * no extension. The directory walkers list or load every .json file below a folder by recursing
 * into subfolders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace Fenvaria.JsonFileDataSystem
{
public class JsonFileSystem : MonoBehaviour
{
    /// <summary>
    /// Indents compact JSON by plain text replacement rather than by parsing. Example:
    /// {"a":1,"b":2} becomes {\n  "a":1,"b":2\n} after the brace steps, then {\n  "a":1,\n
    /// "b":2\n} after the comma step, then {\n  "a": 1,\n  "b": 2\n} after the colon step.
    /// </summary>
    private static string StringSet(string jsonString)
    {
        jsonString = jsonString.Replace("{\"", "{\n  \"");
        if (jsonString.IndexOf("\n}") == -1)
        {
            jsonString = jsonString.Replace("}", "\n}");
        }
        // Text that mentions interactionData puts a line break after each quote-comma-quote pair;
        // other text only gets a space there.
        if (jsonString.IndexOf("interactionData") == -1)
        {
            jsonString = jsonString.Replace("\",\"", "\", \"");
        }
        else
        {
            jsonString = jsonString.Replace("\",\"", "\",       \n\"");
        }
        jsonString = jsonString.Replace(",\"", ",\n  \"");

        // The spacing after colons is skipped when any ": " is already present, so text that
        // already has that spacing does not get a second space.
        if (jsonString.IndexOf(": ") == -1)
        {
            jsonString = jsonString.Replace(":", ": ");
        }
        jsonString = jsonString.Replace("[{", "[\n {");
        jsonString = jsonString.Replace("},{", "},\n {");
        jsonString = jsonString.Replace("},", " },");
        jsonString = jsonString.Replace("}]", " } ]");

        return jsonString;
    }

    /// <summary>
    /// Object을 Json형식으로 출력
    /// </summary>
    public static string ObjectToJson(object obj)
    {
        return StringSet(JsonConvert.SerializeObject(obj));
    }
    /// <summary>
    /// A null input returns default(T) instead of reaching the deserializer.
    /// </summary>
    public static T JsonToOject<T>(string jsonData)
    {
        if (jsonData == null)
            return default(T);

        return JsonConvert.DeserializeObject<T>(jsonData);
    }

    public static void SaveJsonFile(string _createPath, string fileName, string jsonData)
    {
        // Path resolution shared by the methods below. "Data" first becomes dataPath+"Data", which
        // has no "/Resources", so it becomes dataPath+"/Resources/Data". "/Resources/Events"
        // becomes dataPath+"/Resources/Events".
        string createPath = _createPath;
        if (createPath.Contains(Application.dataPath) == false)
        {
            createPath = Application.dataPath + _createPath;
        }
        if (createPath.Contains("/Resources") == false)
        {
            createPath = Application.dataPath + "/Resources/" + _createPath;
        }
        Debug.Log(string.Format("{0}/{1}.json", createPath, fileName));
        if (!Directory.Exists(createPath))
            new DirectoryInfo(createPath).Create();

        // FileMode.Create truncates an existing file, so each save replaces the earlier Resources
        // copy.
        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", createPath, fileName), FileMode.Create);
        byte[] data = Encoding.UTF8.GetBytes(jsonData);
        
        // The timestamp has minute precision, so two saves of the same fileName within one minute
        // write to the same copy, and the later one replaces it.
        FileStream fileStream2 = new FileStream(string.Format("{0}/{1}_{2}.json", Application.persistentDataPath, fileName, DateTime.Now.ToString("yyyy-MM-dd-HH-mm")), FileMode.Create);
        byte[] data2 = Encoding.UTF8.GetBytes(jsonData);

        if (data != data2)
        {
            fileStream2.Write(data, 0, data.Length);
        }

        fileStream.Write(data, 0, data.Length);
        fileStream.Close();
        fileStream2.Close();
    }
    public static void SaveJsonFile(string _createPath, string fileName, object objData)
    {
        string createPath = _createPath;
        if (createPath.Contains(Application.dataPath) == false)
        {
            createPath = Application.dataPath + _createPath;
        }
        if (createPath.Contains("/Resources") == false)
        {
            createPath = Application.dataPath + "/Resources/" + _createPath;
        }

        if (!Directory.Exists(createPath))
            new DirectoryInfo(createPath).Create();

        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", createPath, fileName), FileMode.Create);
        // The object is serialized and pretty-printed here, so callers pass the object rather than
        // a JSON string.
        byte[] data = Encoding.UTF8.GetBytes(ObjectToJson(objData));

        FileStream fileStream2 = new FileStream(string.Format("{0}/{1}_{2}.json", Application.persistentDataPath, fileName, DateTime.Now.ToString("yyyy-MM-dd-HH-mm")), FileMode.Create);
        byte[] data2 = Encoding.UTF8.GetBytes(ObjectToJson(objData));

        if (data != data2)
        {
            fileStream2.Write(data, 0, data.Length);
        }

        fileStream.Write(data, 0, data.Length);
        fileStream.Close();
        fileStream2.Close();
    }
    public static T LoadJsonFile<T>(string loadPath, string fileName)
    {
        // Resources.Load takes a path relative to a Resources folder with no extension, so
        // "Quests" and "q1" load Resources/Quests/q1.json. A missing asset gives null, and the
        // method returns default(T).
        TextAsset loadData = Resources.Load(string.Format("{0}/{1}", loadPath, fileName), typeof(TextAsset)) as TextAsset;
        if (loadData)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(loadData.bytes));
        }
        return default(T);
    }

    /// <summary>
    /// Loads a JSON asset, puts the fixed prefix shown in front of every text occurrence of each
    /// entry in allEvent, and saves the result back to the same path through the string overload of
    /// SaveJsonFile.
    /// </summary>
    public static void Convert(string loadPath, string fileName, List<string> allEvent)
    {
        TextAsset loadData = Resources.Load(string.Format("{0}/{1}", loadPath, fileName), typeof(TextAsset)) as TextAsset;
        if (loadData)
        {
            string strData = Encoding.UTF8.GetString(loadData.bytes);
            foreach (var item in allEvent)
            {
                strData = strData.Replace(item, "구지_" + item);
            }
            
            SaveJsonFile(loadPath, fileName, strData);
        }
    }
    public static T LoadJsonFile<T>(TextAsset _object)
    {
        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(_object.bytes));
    }
    /// <summary>
    /// Serializes the Unity object to JSON and reads that text back as T.
    /// </summary>
    public static T LoadJsonFile<T>(UnityEngine.Object _object)
    {
        return JsonConvert.DeserializeObject<T>(ObjectToJson(_object));
    }

    /// <summary>
    //// 특정 폴더의 모든 하위 폴더 이름 가져오기(Resources 경로)
    /// </summary>
    public static List<string> GetAllDirectory(string _loadPath)
    {
        // Lists each direct subfolder of the resolved folder, followed by the .json names that
        // CheckDirectory finds beneath it. Both use the "EventData/" prefix plus the subfolder
        // name, whatever _loadPath was.
        string loadPath = _loadPath;
        if (loadPath.Contains(Application.dataPath) == false)
        {
            loadPath = Application.dataPath + _loadPath;
        }
        if (loadPath.Contains("/Resources") == false)
        {
            loadPath = Application.dataPath + "/Resources/" + _loadPath;
        }
        List<string> allFile = new List<string>();
        if (Directory.Exists(loadPath))
        {
            foreach (var item in new DirectoryInfo(loadPath).GetFileSystemInfos())
            {
                if ((item.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {

                    allFile.Add("EventData/" + item.Name);

                    allFile.AddRange(CheckDirectory("EventData/" + item.Name));
                }
            }
        }
        return allFile;
    }
    public static List<string> CheckDirectory(string _loadPath)
    {
        string loadPath = _loadPath;
        if (loadPath.Contains(Application.dataPath) == false)
        {
            loadPath = Application.dataPath + _loadPath;
        }
        if (loadPath.Contains("/Resources") == false)
        {
            loadPath = Application.dataPath + "/Resources/" + _loadPath;
        }
        // Returns bare file names. Split('.') keeps the text before the first dot, so "intro.json"
        // gives "intro" and "a.b.json" gives "a".
        List<string> allFile = new List<string>();
        if (Directory.Exists(loadPath))
        {
            foreach (var item in new DirectoryInfo(loadPath).GetFileSystemInfos())
            {
                if ((item.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // Recursion extends the caller's unresolved _loadPath, so nested names stay in
                    // the relative form the caller used.
                    allFile.AddRange(CheckDirectory(_loadPath + "/" + item.Name));
                }
                else if (item.Extension == ".json")
                {
                    string[] words = item.Name.Split('.');

                    allFile.Add((words[0]));
                }
            }
        }

        return allFile;
    }
    public static List<T> CheckDirectory<T>(string _loadPath)
    {
        string loadPath = _loadPath;
        if (loadPath.Contains(Application.dataPath) == false)
        {
            loadPath = Application.dataPath + _loadPath;
        }
        if (loadPath.Contains("/Resources") == false)
        {
            loadPath = Application.dataPath + "/Resources/" + _loadPath;
        }
        // Deserializes every .json file below the folder instead of listing names. The items come
        // out in GetFileSystemInfos order, with each subfolder's files where that subfolder is
        // reached. Each file is loaded through Resources.Load with the unresolved path, so
        // _loadPath must be relative to Resources for the lookups to succeed.
        List<T> allFile = new List<T>();
        if (Directory.Exists(loadPath))
        {
            foreach (var item in new DirectoryInfo(loadPath).GetFileSystemInfos())
            {
                if ((item.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    allFile.AddRange(CheckDirectory<T>(_loadPath + "/" + item.Name));
                }
                else if (item.Extension == ".json")
                {
                    string[] words = item.Name.Split('.');
                    // A file that Resources.Load cannot find adds default(T) to the list instead
                    // of being skipped.
                    allFile.Add(LoadJsonFile<T>(_loadPath, words[0]));
                }
            }
        }

        return allFile;
    }
    public static Dictionary<string, T> LoadAllJsonFile<T>(string _loadPath)
    {
        string loadPath = _loadPath;
        if (loadPath.Contains(Application.dataPath) == false)
        {
            loadPath = Application.dataPath + _loadPath;
        }
        if (loadPath.Contains("/Resources") == false)
        {
            loadPath = Application.dataPath + "/Resources/" + _loadPath;
        }

 
        // Keys are asset names without folder or extension.
        Dictionary<string, T> loadDic = new Dictionary<string, T>();


        // The unresolved _loadPath is used here because Resources.LoadAll expects a path relative
        // to Resources.
        TextAsset[] loadData = Resources.LoadAll<TextAsset>(string.Format("{0}/", _loadPath));

        DirectoryInfo dir = new DirectoryInfo(loadPath);

        foreach (var item in loadData)
        {
            if (item)
            {
                string jsonString = Encoding.UTF8.GetString(item.bytes);
                // Dictionary.Add throws ArgumentException when two loaded assets share a name.
                loadDic.Add(item.name, JsonConvert.DeserializeObject<T>(jsonString));
            }
        }

        return loadDic;
    }

}
}
