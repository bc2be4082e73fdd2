/*
 * Drives a Shark along its Waypoints and then, in this priority order, destroys it after
 * RemoveDelaySeconds, cycles through FinishLoop without end, or stops. A state chosen in Start and
 * advanced on each Tick decides which. The shark heads for one point at a time through MoveTo and
 * moves on once it is within SnapRadius. curPoint is shared by the route and the loop and is reset
 * to 0 when the shark switches to the loop.
 */
using UnityEngine;

internal class SharkHelper : Shark
{
	public Transform[] Waypoints;
	public int RemoveDelaySeconds = 5;
	public float SnapRadius = 1.0f;

	public Transform[] FinishLoop;
	public bool RemoveAfterFinish;
		
	private int curPoint;

	private State state;

	private enum State
	{
		EnRoute,
		Loop,
		Idle,
	}

	void Start()
	{
		if(Waypoints != null && Waypoints.Length > 0)
		{
			state = State.EnRoute;
			MoveTo(Waypoints[0].position);
			return;
		}

		// With no route, the end-of-route choices apply at once, in the same order: removal first,
		// then the loop.
		if(RemoveAfterFinish)
		{
			state = State.Idle;
			Invoke("Sacrifice", RemoveDelaySeconds);
			return;
		}

		if(FinishLoop != null && FinishLoop.Length > 0)
		{
			state = State.Loop;
			MoveTo(FinishLoop[0].position);
			return;
		}

		state = State.Idle;
	}

	/// <summary>
	/// Advances the route before the base Tick runs for this frame.
	/// </summary>
	public override void Tick(float deltaTime)
	{
		GoOn();
		base.Tick (deltaTime);
	}

	void GoOn()
	{
		switch (state)
		{
		case State.EnRoute:
			ContinueRoute();
			break;
		case State.Loop:
			ContinueLoop();
			break;
		case State.Idle:
			break;
		}
	}

	bool PointReached(Vector3 point)
	{
		float distance = Vector3.Distance(transform.position, point);
		return distance < SnapRadius;
	}

	void ContinueRoute()
	{
		if(PointReached(Waypoints[curPoint].position))
		{
			if(curPoint + 1 < Waypoints.Length)
			{
				++curPoint;
				MoveTo(Waypoints[curPoint].position);
				return;
			}
			
			if(RemoveAfterFinish)
			{
				state = State.Idle;
				Invoke("Sacrifice", RemoveDelaySeconds);
				return;
			}

			if(FinishLoop != null && FinishLoop.Length > 0)
			{
				state = State.Loop;
				curPoint = 0;
				MoveTo(FinishLoop[curPoint].position);
				return;
			}

			state = State.Idle;
		}
	}

	void ContinueLoop()
	{
		if(PointReached(FinishLoop[curPoint].position))
		{
			// Wraps to 0 after the last point, so with 3 points the order is 0, 1, 2, 0 and so on.
			curPoint = ++curPoint % FinishLoop.Length;
			MoveTo(FinishLoop[curPoint].position);
		}
	}
	
	void Sacrifice()
	{
		GameObject.Destroy(this.gameObject);
	}

	void OnDrawGizmos()
	{
		if(Waypoints.Length < 1)
		{
			return;
		}
		Gizmos.color = Color.red;
		for (int i = 0; i < Waypoints.Length - 1; ++i)
		{
			Gizmos.DrawLine(Waypoints[i].position, Waypoints[i+1].position);
			Gizmos.DrawSphere(Waypoints[i].position, SnapRadius);
		}
		Gizmos.DrawSphere(Waypoints[Waypoints.Length-1].position, SnapRadius);
	}
}
