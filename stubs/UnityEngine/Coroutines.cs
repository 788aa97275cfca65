// Stand-in for Unity's coroutine scheduler and Invoke timers (UnityEngine): Coroutine, the yield instructions,
// and the runners the frame loop calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This stub always reports the load as done at full progress, while Unity reports it as
		/// the load runs.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutines.Phase phase;
		internal int frame;
		internal float resumeTime;
		internal Coroutine waitingFor;
		internal bool done;
		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
	}

	internal static class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Clear() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, methodName = methodName };
			if (routine == null) { co.done = true; return co; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in running.ToArray())
				if (ReferenceEquals(co.owner, owner) && which(co)) { co.done = true; running.Remove(co); }
		}

		internal static void Run(Phase phase)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; running.Remove(co); continue; }
				if (co.phase != phase || co.frame >= Time.frameCount) continue;
				if (co.waitingFor != null && !co.waitingFor.done) continue;
				if (co.resumeTime > Time.time + Time.epsilon) continue;
				Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			co.waitingFor = null; co.resumeTime = 0f; co.phase = Phase.Update; co.frame = Time.frameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); moved = false; co.stack.Clear(); }
				if (!moved) { if (co.stack.Count > 0) co.stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (current is Coroutine other) { if (other.done) continue; co.waitingFor = other; return; }
				if (current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				else if (current is WaitForFixedUpdate) co.phase = Phase.Fixed;
				else if (current is WaitForEndOfFrame) { co.phase = Phase.EndOfFrame; co.frame = Time.frameCount - 1; }
				return;
			}
			co.done = true;
			running.Remove(co);
		}
	}

	internal static class Invokes
	{
		class Pending { public MonoBehaviour owner; public string method; public float time, rate; }
		static readonly List<Pending> pending = new List<Pending>();

		internal static void Clear() { pending.Clear(); }
		internal static void Add(MonoBehaviour owner, string method, float delay, float rate)
		{
			pending.Add(new Pending { owner = owner, method = method, time = Time.time + delay, rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string method)
		{
			pending.RemoveAll(p => ReferenceEquals(p.owner, owner) && (method == null || p.method == method));
		}
		internal static bool Has(MonoBehaviour owner, string method)
		{
			return pending.Exists(p => ReferenceEquals(p.owner, owner) && (method == null || p.method == method));
		}
		internal static void Run()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (!pending.Contains(p)) continue;
				if (p.owner.destroyed) { pending.Remove(p); continue; }
				if (p.time > Time.time + Time.epsilon || !p.owner.gameObject.activeInHierarchy) continue;
				if (p.rate > 0f) p.time += p.rate; else pending.Remove(p);
				Engine.Call(p.owner, p.method);
			}
		}
	}
}
