// Stand-in for Unity's Animator and its companions (only what the game calls): records parameters, nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>(), triggers = new Dictionary<string, bool>();
		string state;
		RuntimeAnimatorController controller;

		// A new controller brings its own parameters: the values start again from their defaults.
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set { if (value != controller) Rebind(); controller = value; }
		}
		public AnimatorControllerParameter[] parameters
		{
			get { return runtimeAnimatorController == null ? new AnimatorControllerParameter[0] : runtimeAnimatorController.parameters.ToArray(); }
		}

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) ? v : triggers.ContainsKey(name); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		// A trigger stays set until the host takes it (StandInTakeTrigger) or Rebind.
		public void SetTrigger(string name) { triggers[name] = true; }
		// Not Unity's: what the engine would do when a transition consumes the trigger.
		public bool StandInTakeTrigger(string name) { return triggers.Remove(name); }

		// Rebind resets the parameters to their defaults and the state to the start.
		public void Rebind() { floats.Clear(); ints.Clear(); bools.Clear(); triggers.Clear(); state = null; }
		public void Play(string stateName) { state = stateName; }
		// The clip of the controller named like the state last played, if any.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (state != null && runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c.name == state) return new[] { new AnimatorClipInfo(c) };
			return new AnimatorClipInfo[0];
		}
	}

	// A blank controller a host can make and fill: parameters (what the editor would list) and clips.
	public class RuntimeAnimatorController : Object
	{
		public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public struct AnimatorStateInfo { }

	public struct AnimatorClipInfo
	{
		public AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
		public AnimationClip clip { get; }
	}

	public class AnimationClip : Object { }

	public class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
