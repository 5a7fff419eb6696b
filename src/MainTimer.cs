using System.Collections.Generic;
using UnityEngine;
using Ixtefen;

/// <summary>
/// Keeps the game's timers by name and updates them every frame with the GMT clock. Added timers
/// are not started here; their owners start them. A timer stays listed after its time is up until
/// it is removed.
/// </summary>
public class MainTimer : MonoBehaviour
{
	private static MainTimer _instance;

	private List<Timer> _timers = new List<Timer>();

	/// <summary>
	/// Created on first use on its own object that survives scene loads.
	/// </summary>
	public static MainTimer Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject timerObject = new GameObject("MainTimer");
				DontDestroyOnLoad(timerObject);
				_instance = timerObject.AddComponent<MainTimer>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Replaces a timer already listed under the same name.
	/// </summary>
	public void Add(Timer timer)
	{
		Timer oldTimer = GetTimer(timer.name);
		if (oldTimer != null)
		{
			_timers.Remove(oldTimer);
		}
		_timers.Add(timer);
	}

	public void Remove(Timer timer)
	{
		_timers.Remove(timer);
	}

	public Timer GetTimer(string name)
	{
		foreach (Timer timer in _timers)
		{
			if (timer.name == name)
			{
				return timer;
			}
		}
		return null;
	}

	void Update()
	{
		long now = Utils.GetGMTInSeconds();
		// A copy, since a timer that is up may add or remove timers from its listeners.
		foreach (Timer timer in _timers.ToArray())
		{
			timer.Update(now);
		}
	}
}
