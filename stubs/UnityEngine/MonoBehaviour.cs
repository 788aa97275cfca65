// Stand-in for Unity's MonoBehaviour (UnityEngine): a game script, driven by the frame loop through its messages.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }
		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, hasValue ? value : null, hasValue);
			// A missing method throws here; Unity logs an error and starts nothing.
			if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Coroutines.Start(this, routine, methodName);
		}
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Invokes.Cancel(this, null); }
		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
	}
}
