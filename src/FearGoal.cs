/*
 * One-shot flee goal: Init stores the danger position, the first Tick sends the agent away from
 * it, and the next Tick interrupts back to idle.
 */
using UnityEngine;

/// <summary>Single execution goal, runs away from some position.</summary>
[System.Serializable]
public class FearGoal : Goal
{
	public void Init(Vector3 sourcePos)
	{
		_sourcePos = sourcePos;
		_firstTick = true;
	}

	public float delayMin = 0.3f;
	public float delayMax = 1.0f;

	public float distance = 10f;
	public float speed = 2f;

	public override float Tick(float elapsedTime)
	{
		if (!_firstTick)
		{
			Interrupt(); // no reentrant execution
			return 1f;
		}
		_firstTick = false;

		Vector3 pos = Owner.Position;
		Vector3 dirToTarget = (pos - _sourcePos);
		// A random rotation of the away vector is flipped when it points back toward the source,
		// so the flight stays on the far side; a zero vector (fish at the source) falls back to a
		// random direction.
		Vector3 dir = Random.rotation * dirToTarget;
		if (Vector3.Dot(dir, dirToTarget) < 0)
		{
			dir = -dir;
		}
		dirToTarget = dir;

		if (dirToTarget == Vector3.zero)
		{
			dirToTarget = Random.onUnitSphere;
		}
		Owner.agent.MoveTo(pos + dirToTarget * Owner.Size * distance, speed, speed);

		return Random.Range(delayMin, delayMax);
	}

	#region Data

	private Vector3 _sourcePos;
	private bool _firstTick;

	#endregion
}
