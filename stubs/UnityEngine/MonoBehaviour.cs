// Stand-in for the Unity engine's MonoBehaviour and its coroutines: a coroutine runs to its first
// yield at once, then resumes on null or 0 the next frame, on WaitForSeconds after that much scaled
// game time, on WaitForFixedUpdate after the next fixed step, on a WWW once it is done, and on a
// Coroutine once that one has ended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)m.Invoke(this, value != null ? new[] { value } : null));
		}

		Coroutine Begin(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine);
			if (!gameObject.active)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				c.m_done = true;
				return c;
			}
			m_coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_coroutines) c.m_done = true;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_done;
		internal int m_lastFrame = Engine.Frame;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		float m_resumeTime;
		bool m_fixed;

		internal Coroutine(IEnumerator routine)
		{
			m_stack.Push(routine);
		}

		// Whether the coroutine may go on now; fixedStep tells whether a fixed step has just run.
		internal bool Ready(bool fixedStep)
		{
			if (m_done) return false;
			if (m_fixed) return fixedStep;
			if (fixedStep) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_resumeTime;
			if (m_wait is WWW) return ((WWW)m_wait).isDone;
			if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
			return true;
		}

		internal void Step()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_done = true; return; }
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { m_done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				m_wait = y;
				m_fixed = y is WaitForFixedUpdate;
				if (y is WaitForSeconds) m_resumeTime = Time.time + ((WaitForSeconds)y).m_seconds;
				return;
			}
		}
	}
}
