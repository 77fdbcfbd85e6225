// Stand-in for the Unity editor/player itself: the host's controls (frames, input, scenes, prefabs). Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();       // live objects, in creation order
		internal static readonly List<Component> components = new List<Component>();      // their components, in creation order
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
		internal static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();
		internal static readonly List<SceneData> scenes = new List<SceneData>();
		internal static readonly SceneData ddolScene = new SceneData("DontDestroyOnLoad") { loaded = true };
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static SceneData activeScene, buildingScene;
		internal static int building, frame, tick;
		internal static double now, fixedNow;
		internal static bool inFixed;
		static string resourcesFolder;

		public static string ResourcesFolder
		{
			get { return resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesFolder = value; }
		}
		// where Application.persistentDataPath points instead of the product's folder (kept by Reset)
		public static string PersistentDataPath { get; set; }
		// set by Application.Quit
		public static bool QuitRequested { get; internal set; }

		// Destroys everything as quitting does (OnDisable/OnDestroy, so static events lose their listeners)
		// and clears scenes, registries, input, coroutines and time.
		public static void Reset()
		{
			// Only OnDisable and OnDestroy reach behaviours here, while Unity, on quitting, sends
			// OnApplicationQuit before them.
			foreach (GameObject g in objects.ToArray()) if (g && g.transform.par == null) DestroyNow(g);
			objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear(); pendingLoads.Clear();
			scenes.Clear(); prefabs.Clear(); builders.Clear(); Resources.texts.Clear(); Physics.ignoredLayers.Clear();
			activeScene = buildingScene = null;
			building = frame = tick = 0;
			now = fixedNow = 0;
			inFixed = QuitRequested = false;
			Time.timeScale = 1f;
			resourcesFolder = null;
			ReleaseAll();
			Input.down.Clear(); Input.up.Clear();
			Input.mousePosition = Vector3.zero;
		}

		// LoadScene(name) runs build; what it makes belongs to that scene and wakes after it returns.
		public static void RegisterScene(string name, Action build) { builders[name] = build; }
		// Resources.Load(path) returns the prefab; it becomes an inert asset.
		public static void RegisterPrefab(string path, Object prefab)
		{
			prefabs[path] = prefab;
			GameObject g = prefab as GameObject ?? (prefab as Component)?.gameObject;
			if (g != null) MakeAsset(g);
		}
		// An inert asset from the start: no messages, not found; children parented to it become inert too.
		public static GameObject NewPrefab(string name)
		{
			var g = new GameObject(name);
			MakeAsset(g);
			return g;
		}
		public static void LoadFirstScene(string name) { LoadNow(name, LoadSceneMode.Single); }

		public static void Frame(int count = 1) { for (int i = 0; i < count; i++) OneFrame(); }

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetButton(string name, bool held) { Input.Set(name, held); }
		public static void SetKey(KeyCode key, bool held) { Input.Set(key, held); }
		public static void SetMouse(Vector3 position, int button, bool held) { Input.mousePosition = position; Input.Set(KeyCode.Mouse0 + button, held); }
		public static void ReleaseAll()
		{
			foreach (object k in Input.held.ToArray()) Input.Set(k, false);
			Input.axes.Clear();
		}

		static void OneFrame()
		{
			frame++;
			while (pendingLoads.Count > 0)
			{
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadNow(load.name, load.mode);
			}
			// Each frame lasts exactly timeScale/60 seconds of game time, unlike Unity, where
			// frame length follows the real clock.
			now += Time.timeScale / 60.0;
			StartPending();
			// Fixed steps are 0.02 s apart, with no cap on how many run in one frame, unlike
			// Unity, where the step is Time.fixedDeltaTime and Time.maximumDeltaTime limits
			// catch-up.
			while (fixedNow + 0.02 <= now + 1e-9)
			{
				fixedNow += 0.02;
				inFixed = true;
				Each("FixedUpdate");
				Coroutine.Resume(1);
				Physics.StandInFixedStep();
				inFixed = false;
			}
			StartPending();
			Each("Update");
			Coroutine.Resume(0);
			Each("LateUpdate");
			Coroutine.Resume(2);
			for (var due = Due(); due.Count > 0; due = Due()) foreach (var d in due) DestroyNow(d.obj);
			Input.down.Clear();
			Input.up.Clear();
		}

		static List<(Object obj, double at)> Due()
		{
			var due = pendingDestroy.Where(d => d.at <= now + 1e-6).ToList();
			pendingDestroy.RemoveAll(d => d.at <= now + 1e-6);
			return due;
		}

		static IEnumerable<MonoBehaviour> Behaviours() { return components.ToArray().OfType<MonoBehaviour>(); }
		/// <summary>
		/// Behaviours get each message in component creation order, while Unity fixes no order
		/// between scripts unless an execution order is set.
		/// </summary>
		static void Each(string message) { foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.onEnableCalled && !mb.destroyed) mb.Call(message); }
		static void StartPending()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && mb.onEnableCalled && !mb.destroyed)
				{
					mb.started = true;
					if (mb.Call("Start") is System.Collections.IEnumerator e) mb.StartCoroutine(e);
				}
		}

		// Awake/OnEnable/OnDisable for an object and its children after a change (activation, parent, creation).
		internal static void WakeTree(GameObject g)
		{
			if (building > 0 || g.asset || g.destroyed) return;
			bool active = g.activeInHierarchy;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb) { mb.Wake(); mb.Refresh(); if (!active) Coroutine.StopAll(mb, false); }
			foreach (Transform k in g.transform.kids.ToArray()) WakeTree(k.gameObject);
		}

		internal static void MakeAsset(GameObject g)
		{
			g.asset = true;
			objects.Remove(g);
			foreach (Component c in g.comps) components.Remove(c);
			foreach (Transform k in g.transform.kids) MakeAsset(k.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is ignored without a message, while Unity also keeps it but
			// logs an error.
			if (!o || o is Transform) return;
			if (o is Component c) { End(c); c.go.comps.Remove(c); return; }
			if (!(o is GameObject g)) { o.destroyed = true; return; }
			foreach (Component k in g.comps.Skip(1).ToArray()) End(k);
			foreach (Transform k in g.transform.kids.ToArray()) DestroyNow(k.gameObject);
			g.transform.par?.kids.Remove(g.transform);
			objects.Remove(g);
			End(g.transform);
			g.destroyed = true;
		}

		static void End(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.onEnableCalled) { mb.onEnableCalled = false; mb.Call("OnDisable"); }
				Coroutine.StopAll(mb, true);
				if (mb.awoken) mb.Call("OnDestroy");
			}
			components.Remove(c);
			c.destroyed = true;
		}

		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in objects.ToArray()) if (g && g.transform.par == null && g.ownScene != ddolScene) DestroyNow(g);
				foreach (SceneData s in scenes) s.loaded = false;
				scenes.Clear();
			}
			var scene = new SceneData(name);
			scenes.Add(scene);
			if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
			building++;
			buildingScene = scene;
			try { if (builders.TryGetValue(name, out Action build)) build(); }
			finally { building--; buildingScene = null; }
			scene.loaded = true;
			foreach (MonoBehaviour mb in Behaviours()) { mb.Wake(); mb.Refresh(); }
		}

		internal static void Unload(SceneData scene)
		{
			scene.loaded = false;
			scenes.Remove(scene);
			if (activeScene == scene) activeScene = scenes.FirstOrDefault();
			foreach (GameObject g in objects.ToArray()) if (g.transform.par == null && g.ownScene == scene) Object.Destroy(g);
		}
	}
}
