// Stand-in for Unity's UnityEngine.Object (only what the game calls): a destroyed object equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c is null ? objName : c.gameObject.objName; }
			set { Component c = this as Component; if (c is null) objName = value; else c.gameObject.objName = value; }
		}
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return o is null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) StandIn.pendingDestroy.Add((obj, StandIn.now + t)); }
		public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go.transform.parent != null) { Debug.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.ownScene = StandIn.ddolScene;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// With T of Object, this returns only GameObjects, unlike Unity, which also returns
			// components.
			if (typeof(T).IsAssignableFrom(typeof(GameObject))) return StandIn.objects.Where(g => g && g.activeInHierarchy).OfType<T>().ToArray();
			return StandIn.components.Where(c => c is T && c && c.gameObject.activeInHierarchy).Cast<T>().ToArray();
		}

		// Instantiate: a deep copy of the hierarchy; references inside it are re-pointed to the copies.
		static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object o = (Object)original.MemberwiseClone();
				o.id = ++nextId;
				o.objName = original.objName + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			StandIn.building++;
			try
			{
				root = CopyTree(src, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				root.objName = src.objName + "(Clone)";
				Transform t = root.transform, st = src.transform;
				if (parent != null) t.SetParent(parent, false);
				if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
				else if (parent == null || worldPositionStays) { t.position = st.position; t.rotation = st.rotation; }
			}
			finally { StandIn.building--; }
			StandIn.WakeTree(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.objName);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfField = src.activeSelfField;
			Transform st = src.transform;
			if (st is RectTransform) go.AddComponent<RectTransform>();
			Transform t = go.transform;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.comps)
			{
				if (c is Transform) { CopyFields(c, t, map); continue; }
				Component n = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).on = b.on;
				map[c] = n;
			}
			foreach (Transform child in st.kids) CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		// Game classes: the fields Unity serializes; the stand-in's own classes: all their fields.
		static IEnumerable<FieldInfo> Fields(Type type, bool serializedOnly)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine && !serializedOnly || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && Serializable(f.FieldType))
						yield return f;
			}
		}

		static bool Serializable(Type t)
		{
			// Nested collections such as int[][] pass as serializable here, unlike Unity, which
			// does not serialize them.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Every value type passes here, including int? and structs without [Serializable],
			// unlike Unity, which serializes neither.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || SerializableClass(t);
		}
		static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(src.GetType(), false)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || depth > 10) return v;
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in l) n.Add(CopyValue(x, map, depth + 1));
				return n;
			}
			if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) n[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				return n;
			}
			if (!SerializableClass(t)) return v;
			object copy = New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		static object New(Type t) { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t); }

		// Unity's serializer defaults: serialized strings, lists, arrays and [Serializable] class fields are never null.
		internal static void ApplyDefaults(object obj, int depth = 0)
		{
			foreach (FieldInfo f in Fields(obj.GetType(), true))
			{
				Type t = f.FieldType;
				if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t)) continue;
				if (t == typeof(string)) f.SetValue(obj, "");
				else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
				else if (SerializableClass(t) && depth < 7) { object n = New(t); ApplyDefaults(n, depth + 1); f.SetValue(obj, n); }
			}
		}
	}
}
