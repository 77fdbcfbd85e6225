// Stand-in for Unity's coroutines and yield instructions (only what the game calls).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// WaitUntil and WaitWhile are plain classes holding a predicate here, whereas in Unity they
	/// are CustomYieldInstructions with keepWaiting.
	/// </summary>
	public sealed class WaitUntil { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }
	public sealed class WaitWhile { internal Func<bool> predicate; public WaitWhile(Func<bool> predicate) { this.predicate = predicate; } }

	// A running coroutine: owned by the MonoBehaviour that started it, resumed by the frame loop.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, invoke;
		object wait;
		Coroutine child;
		int frame, tick;
		double resumeAt;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, bool invoke)
		{
			var c = new Coroutine { owner = owner, routine = routine, invoke = invoke };
			StandIn.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Stop() { done = true; StandIn.coroutines.Remove(this); }
		internal static void StopAll(MonoBehaviour owner, bool invokesToo)
		{
			foreach (Coroutine c in StandIn.coroutines.ToArray()) if (c.owner == (object)owner && (invokesToo || !c.invoke)) c.Stop();
		}

		void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; }
			if (done) return;
			if (!more)
			{
				Stop();
				foreach (Coroutine w in StandIn.coroutines.ToArray()) if (w.child == this) { w.child = null; w.Step(); }
				return;
			}
			wait = routine.Current;
			frame = StandIn.frame;
			tick = StandIn.tick;
			child = wait as Coroutine;
			if (wait is IEnumerator e) child = Start(owner, e, invoke);
			if (wait is WaitForSeconds s) resumeAt = StandIn.now + s.seconds;
		}

		// phase 0: after Update, 1: in a fixed step, 2: at the end of the frame
		bool Ready(int phase)
		{
			if (wait is WaitForFixedUpdate) return phase == 1 && tick < StandIn.tick;
			if (wait is WaitForEndOfFrame) return phase == 2 && tick < StandIn.tick;
			if (phase != 0 || frame >= StandIn.frame) return false;
			if (child != null) return child.done;
			if (wait is WaitForSeconds) return StandIn.now >= resumeAt - 1e-6;
			if (wait is WaitUntil u) return u.predicate();
			if (wait is WaitWhile w) return !w.predicate();
			return true;
		}

		internal static void Resume(int phase)
		{
			StandIn.tick++;
			foreach (Coroutine c in StandIn.coroutines.ToArray()) if (!c.done && c.Ready(phase)) c.Step();
		}
	}
}
