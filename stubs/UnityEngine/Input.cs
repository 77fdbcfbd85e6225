// Stand-in for Unity's Input and KeyCode (only what the game calls): the host sets the state through StandIn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		// buttons (names) and keys (KeyCode) held, pressed and released this frame
		internal static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
		internal static void Set(object key, bool value) { if (value ? held.Add(key) : held.Remove(key)) (value ? down : up).Add(key); }

		public static Vector3 mousePosition { get; internal set; }
		public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		// a key by its name: "1" is Alpha1, "a" is A
		public static bool GetKeyDown(string name) { return GetKeyDown((KeyCode)char.ToLowerInvariant(name[0])); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
	}

	public enum KeyCode
	{
		None = 0, Tab = 9, Escape = 27, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, A = 97, D = 100, F = 102, K = 107, L = 108, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306, Mouse0 = 323
	}
}
