// Stand-in for the engine: the base of game scripts, with coroutines and delayed calls.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// Start has run.
		internal bool started;

		/// Whether OnGUI lays out automatically; the recorded GUI works the same either way.
		public bool useGUILayout = true;

		/// Runs the routine at once up to its first yield, then each frame as its yields allow.
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// Starts the named method (private ones too) as a coroutine; StopCoroutine(name) stops it.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return Coroutines.Start(this, routine, methodName);
		}

		/// Stops the coroutines of this script started by that name.
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }

		public void StopAllCoroutines() { Coroutines.Stop(this, null); }

		/// Calls the named method after time seconds, then every repeatRate seconds (scaled time).
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Coroutines.invokes.Add(new Coroutines.Invocation { owner = this, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}
	}

	/// What a coroutine can yield to wait.
	public class YieldInstruction { }

	/// Waits the given number of seconds of scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// Waits until the frame's GUI is done.
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// A running coroutine; yielding it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Coroutine, WWW }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int readyFrame;
		internal float readyTime;
		internal WWW www;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	/// The engine's coroutine and delayed-call scheduler.
	internal static class Coroutines
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(co);
			Advance(co);
			return co;
		}

		/// Stops the owner's coroutines of that name, or all of them when name is null.
		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in running.ToArray())
				if (co.owner == (object)owner && (methodName == null || co.methodName == methodName))
				{
					co.done = true;
					running.Remove(co);
				}
		}

		/// Ends everything the script was running or had scheduled.
		internal static void EndAll(MonoBehaviour owner)
		{
			Stop(owner, null);
			invokes.RemoveAll(i => i.owner == (object)owner);
		}

		/// Runs the coroutine to its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				bool more;
				try { more = co.routine.MoveNext(); }
				catch (System.Exception e)
				{
					Debug.LogError(e.ToString());
					more = false;
				}
				if (co.done) return;
				if (!more)
				{
					Finish(co);
					return;
				}
				object y = co.routine.Current;
				if (y is WaitForSeconds)
				{
					co.wait = Coroutine.Wait.Seconds;
					co.readyTime = Time.time + ((WaitForSeconds)y).seconds;
				}
				else if (y is WaitForEndOfFrame)
				{
					co.wait = Coroutine.Wait.EndOfFrame;
					co.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (y is Coroutine)
				{
					Coroutine child = (Coroutine)y;
					if (child.done) continue;
					co.wait = Coroutine.Wait.Coroutine;
					child.waiters.Add(co);
				}
				else if (y is WWW)
				{
					co.wait = Coroutine.Wait.WWW;
					co.www = (WWW)y;
				}
				else
				{
					co.wait = Coroutine.Wait.Frame;
					co.readyFrame = Time.frameCount + 1;
				}
				// Resumed in the order they yielded, as the engine queues them.
				if (running.Remove(co)) running.Add(co);
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
			foreach (Coroutine w in co.waiters.ToArray())
				if (!w.done) Advance(w);
			co.waiters.Clear();
		}

		/// The pass after Update: due delayed calls, then coroutines waiting on a frame, time or a download.
		internal static void ResumePass()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.time > Time.time || !invokes.Contains(inv)) continue;
				inv.time += inv.repeatRate > 0f ? inv.repeatRate : Time.deltaTime;
				Messages.Send(inv.owner, inv.methodName, null);
			}
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done) continue;
				bool ready = (co.wait == Coroutine.Wait.Frame && Time.frameCount >= co.readyFrame)
					|| (co.wait == Coroutine.Wait.Seconds && Time.time >= co.readyTime)
					|| (co.wait == Coroutine.Wait.WWW && co.www.WaitDone());
				if (ready) Advance(co);
			}
		}

		/// The pass after the GUI: coroutines waiting for the end of this frame.
		internal static void EndOfFramePass()
		{
			inEndOfFrame = true;
			foreach (Coroutine co in running.ToArray())
				if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && co.readyFrame <= Time.frameCount) Advance(co);
			inEndOfFrame = false;
		}

		internal static void Clear()
		{
			running.Clear();
			invokes.Clear();
			inEndOfFrame = false;
		}
	}
}
