using System;
using UnityEngine;

/// <summary>Base for simple goals. When it ends, goal manager starts idle goal.</summary>
[Serializable]
public abstract class Goal
{
	public BaseFishAI Owner { get; private set; }

	public virtual void Start(BaseFishAI owner, Action onInterrupted)
	{
		Owner = owner;
		_onInterrupted = onInterrupted;
		_nextTickAt = Time.time;
		_lastTickAt = Time.time;
	}

	public virtual void Stop()
	{
		// you can override this
	}

	public virtual void OnFailed()
	{
		Interrupt();
	}

	public abstract float Tick(float elapsedTime);

	protected void Interrupt()
	{
		if (_onInterrupted != null)
		{
			_onInterrupted();
		}
	}

	public void Update()
	{
		if (Time.time < _nextTickAt)
		{
			// goal wants to be skipped
			return;
		}

		float delay = Tick(Time.time - _lastTickAt);
		if (delay > 0.0f)
		{
			// goal wants to wait
			UpdateWaitTime(delay);
		}

		_lastTickAt = Time.time;
	}

	protected void UpdateWaitTime(float waitTime)
	{
		_nextTickAt = Time.time + waitTime;
	}

	#region Tick times

	private float _nextTickAt;
	private float _lastTickAt;

	#endregion

	private Action _onInterrupted;
}
