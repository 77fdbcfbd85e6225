// Stand-in for Unity's GameObject (only what the game calls).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfField = true, asset;
		internal SceneData ownScene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			ownScene = StandIn.buildingScene ?? StandIn.activeScene;
			Attach(new Transform());
			StandIn.objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer, unlike Unity, which rejects values outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return activeSelfField && (transform.par == null || transform.par.gameObject.activeInHierarchy); } }
		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(transform.root.gameObject.ownScene); } }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			StandIn.WakeTree(this);
		}

		void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (!asset) StandIn.components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is Transform t)
			{
				// a RectTransform takes the place of the plain Transform
				Transform old = transform;
				t.go = this; t.lp = old.lp; t.lr = old.lr; t.ls = old.ls; t.par = old.par; t.kids = old.kids;
				foreach (Transform k in t.kids) k.par = t;
				if (t.par != null) t.par.kids[t.par.kids.IndexOf(old)] = t;
				comps[0] = t;
				if (!asset) StandIn.components[StandIn.components.IndexOf(old)] = t;
				old.destroyed = true;
				return t;
			}
			Attach(c);
			ApplyDefaults(c);
			if (c is MonoBehaviour mb) { mb.Wake(); mb.Refresh(); }
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in comps) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			list.AddRange(g.comps.OfType<T>());
			foreach (Transform k in g.transform.kids) Collect(k.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.par)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls the method of that name on every MonoBehaviour of the object (private ones too).
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb && mb.Receive(methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// A path with slashes matches nothing here, unlike Unity, where Find follows the path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return StandIn.objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name); }
	}
}
