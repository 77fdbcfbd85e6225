// Stand-in for Unity's SceneManager and Scene (only what the game calls): scenes are built by code the host registers.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		public readonly string name;
		public bool loaded;
		public SceneData(string name) { this.name = name; }
	}

	public struct Scene
	{
		readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name { get { return data?.name; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		// Like Unity, the scene is loaded at the start of the next frame.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { StandIn.pendingLoads.Add((sceneName, mode)); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(StandIn.scenes.FirstOrDefault(s => s.name == sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return Unload(StandIn.scenes.FirstOrDefault(s => s.name == scene.name)); }
		static AsyncOperation Unload(SceneData scene)
		{
			if (scene == null) return null;
			StandIn.Unload(scene);
			return new AsyncOperation();
		}
		public static Scene[] GetAllScenes() { return StandIn.scenes.Select(s => new Scene(s)).ToArray(); }
		public static Scene GetSceneByName(string name) { return new Scene(StandIn.scenes.FirstOrDefault(s => s.name == name)); }
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}
}
