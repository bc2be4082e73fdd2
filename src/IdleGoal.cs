/*
 * Wandering goal that first checks, every attackInterval, for a target just ahead of the fish. It
 * then picks a new swim point around the fish's origin whenever the previous leg's travel time has
 * run out. Points follow a spline when one is set; otherwise they are a seeded or Unity random
 * offset inside swimArea.
 */
using UnityEngine;

/// <summary>Idle movement goal, attacks closest target when possible.</summary>
[System.Serializable]
public class IdleGoal : Goal
{
	#region Public data

	[Header("Or spline")]

	public BezierSpline spline;

	[Header("Area")]
	public Vector3 swimArea = new Vector3(50, 10, 50);

	public float samplingInterval = 1.0f;

	[Header("Speed")]
	public float moveSpeed = 1.0f;
	public float turnSpeed = 1.0f;

	[Header("Goals")]
	[Range(0f, 10f)]
	public float attackInterval = 2f;
	public float attackDistance = 2f;
	#endregion

	public void SetSeed(int seed)
	{
	  _rand = new System.Random(seed);
	}

	public override void OnFailed()
	{
		// Agent stops call OnFailed; ticking at once with zero elapsed time keeps the fish idle
		// instead of interrupting back through ToIdle.
		float delay = Tick(0f);
		UpdateWaitTime(delay);
	}

	public override void Start(BaseFishAI owner, System.Action onInterrupted)
	{
		base.Start(owner, onInterrupted);

		if (spline)
		{
			_duration = spline.EvaluateLength() / owner.agent.speed;
			_splineTime = 0.0f;
		}

		_swimTime = 0.0f;
		_peaceTime = 0.0f;
	}

	public Vector3 GetAttackPoint()
	{
		float dist = Owner.Size * attackDistance;
		return Owner.Position + Owner.transform.forward * dist;
	}

	public virtual bool CanAttack()
	{
		return spline == null;
	}

	public override float Tick(float elapsedTime)
	{
		if (CanAttack())
		{
			_peaceTime += elapsedTime;
			if (_peaceTime >= attackInterval)
			{
				_peaceTime = 0.0f;

				float dist = Owner.Size * attackDistance;
				Vector3 target = GetAttackPoint();

				var list = BaseFishAI.closeObjects;
				// Searches a sphere of radius Size × attackDistance centred that far in front of
				// the fish; the first object no larger than the owner, other than the owner
				// itself, is attacked.
				WorldGrid.Instance.GetClosest(target, dist, list);
				if (list.Count > 0)
				{
					foreach (var go in list)
					{
						if (Owner.Size >= go.Size && Owner != go)
						{
							Owner.Attack(go);
							list.Clear();
							// No wait is needed, because SetGoal has already replaced this goal.
							return -1;
						}
					}
					list.Clear();
				}
			}
		}

		{
			_swimTime -= elapsedTime;
			if (_swimTime <= 0.0f)
			{
				Vector3 target = GetRandomPosition();
				target = Owner.OriginLocation + target;

				Terrain terrain = Terrain.activeTerrain;
				if (terrain != null)
				{
					target.y = Mathf.Max(target.y, terrain.SampleHeight(target));
				}

				// MoveTo's travel-time estimate becomes the wait before the next swim point.
				_swimTime = Owner.agent.MoveTo(target, turnSpeed, moveSpeed);
			}
			// Capping the delay at 0.25 s keeps attack checks running during long legs.
			return Mathf.Min(_swimTime, .25f);
		}
	}

	#region Random

	private Vector3 GetRandomPosition()
	{
		Vector3 result = Vector3.zero;
		if (spline)
		{
			float t = _splineTime / _duration;
			result = spline.GetPoint(t);
			_splineTime += samplingInterval;
			if (_splineTime > _duration)
			{
				_splineTime -= _duration;
			}
		}
		else if (_rand != null)
		{
			// Each axis starts in [0, 1) and is shifted to [-0.5, 0.5), with y raised to [-0.2,
			// 0.8), then scaled; swimArea (50, 10, 50) gives x and z in [-25, 25) and y in [-2,
			// 8).
			result = new Vector3((float)_rand.NextDouble(), (float)_rand.NextDouble(), (float)_rand.NextDouble());
			result -= Vector3.one * 0.5f;
			result.y += 0.3f; // center of bounds actually
			result.Scale(swimArea);
		}
		else
		{
			result = Random.insideUnitSphere;
			result.Scale(swimArea);
		}
		return result;
	}


	System.Random _rand;
	#endregion

	#region Data

	private float _duration;
	private float _splineTime;
	private float _peaceTime;
	private float _swimTime;

	#endregion
}
