// Stand-in for Unity's UnityEngine.Animator (engine stand-in, not the real engine).
// Runs no animation (and so sends no animation events); keeps the state asked for and the parameters set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private string _state;

		public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_state = stateName;
		}

		public void SetTrigger(string name)
		{
			_parameters[name] = true;
		}

		public void ResetTrigger(string name)
		{
			_parameters[name] = false;
		}

		public void SetBool(string name, bool value)
		{
			_parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			object value;
			return _parameters.TryGetValue(name, out value) && value is bool && (bool)value;
		}

		public void SetInteger(string name, int value)
		{
			_parameters[name] = value;
		}

		public int GetInteger(string name)
		{
			object value;
			return _parameters.TryGetValue(name, out value) && value is int ? (int)value : 0;
		}

		public void SetFloat(string name, float value)
		{
			_parameters[name] = value;
		}

		public float GetFloat(string name)
		{
			object value;
			return _parameters.TryGetValue(name, out value) && value is float ? (float)value : 0f;
		}
	}
}
