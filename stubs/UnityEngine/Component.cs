// Stand-in for Unity's Component, Behaviour and MonoBehaviour (only what the game calls): messages are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.CompareTag(tag); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get { return on; }
			set { on = value; if (this is MonoBehaviour mb) mb.Refresh(); }
		}
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods of that name, the most derived declaration first (private ones of base classes included).
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return methods[(type, name)] = list.ToArray();
		}

		static object Run(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal object Call(string message)
		{
			MethodInfo m = Methods(GetType(), message).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : Run(m, this, null);
		}

		internal bool Receive(string message, object value)
		{
			foreach (MethodInfo m in Methods(GetType(), message))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { Run(m, this, null); return true; }
				if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) { Run(m, this, new[] { value }); return true; }
			}
			return false;
		}

		// Awake once the object is live and active; then OnEnable/OnDisable follow enabled and active.
		internal void Wake()
		{
			if (awoken || destroyed || go.asset || StandIn.building > 0 || !go.activeInHierarchy) return;
			awoken = true;
			Call("Awake");
		}
		internal void Refresh()
		{
			bool want = awoken && on && !destroyed && go.activeInHierarchy;
			if (want == onEnableCalled) return;
			onEnableCalled = want;
			Call(want ? "OnEnable" : "OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy || go.asset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, false);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		/// <summary>
		/// Stops every coroutine running this enumerator, whatever MonoBehaviour started it,
		/// whereas Unity stops only this MonoBehaviour's coroutines.
		/// </summary>
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in StandIn.coroutines.ToArray()) if (c.routine == routine) c.Stop(); }
		public void StopAllCoroutines() { Coroutine.StopAll(this, false); }

		/// <summary>
		/// A name with no parameterless method does nothing here, whereas Unity logs an error that
		/// the method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time) { Coroutine.Start(this, Invoked(methodName, time), true); }
		IEnumerator Invoked(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Call(methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
