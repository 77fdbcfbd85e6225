// Stand-in for Unity's UnityEvent and UnityAction (only what the game calls).
using System;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		UnityAction listeners;
		public void AddListener(UnityAction call) { listeners += call; }
		public void RemoveListener(UnityAction call) { listeners -= call; }
		public void RemoveAllListeners() { listeners = null; }
		public void Invoke() { listeners?.Invoke(); }
	}
}
