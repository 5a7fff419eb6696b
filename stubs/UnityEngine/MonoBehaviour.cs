// Stand-in for Unity's UnityEngine.MonoBehaviour (engine stand-in, not the real engine).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine;
			try {
				routine = (IEnumerator)m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
			return Player.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Player.StopCoroutines(this, c => c._routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Player.StopCoroutines(this, c => c._method == methodName);
		}

		public void StopAllCoroutines()
		{
			Player.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Player.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke(string methodName)
		{
			Player.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Player.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
		}
	}
}
