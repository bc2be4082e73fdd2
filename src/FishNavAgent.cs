/*
 * Moves a transform toward a target set by MoveTo or ShiftTo, stepping it on each scheduled Tick.
 * Each call casts along the straight line on the Default layer, pulls the target short of any hit
 * and turns the remaining distance into a countdown. When the countdown runs out, Tick calls Stop,
 * which raises OnStoped. MoveTo steers by turning the forward axis; ShiftTo slides along a fixed
 * direction without rotating.
 */
using System;
using UnityEngine;

/// <summary>Agent with custom nav algorithm, used by fish. Does not have any logic.</summary>
public sealed class FishNavAgent : MonoBehaviour, IFishNavAgent, ISchedulable
{
	public void Setup(Bounds bounds)
	{
		// bodySize is the largest bounds extent and serves as the collision radius; Size also
		// applies the x scale.
		bodySize = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
		Size = bodySize * transform.localScale.x;
	}

	#region Properties


	public Vector3 Position { get; private set; }
	public float Size { get; private set; }

	#endregion

	private void OnEnable()
	{
		Scheduler.Register(this);
		_localSpeed = 0f;
	}

	private void OnDisable()
	{
		Scheduler.Unregister(this);
	}

	private void Start()
	{
		Position = transform.position;
	}

	public float MoveTo(Vector3 target, float turnSpeed, float moveSpeed)
	{
		_target = target;
		_hasTarget = true;
		_moveSpeed = speed * moveSpeed;
		_turnSpeed = rotateSpeed * turnSpeed;
		_rotateToTarget = true;
		SelectLocalTarget();

		if (_inCollision || _wasCollision)
		{
			_turnSpeed *= 4f;
		}

		// Returns the estimated travel time of this leg in seconds, e.g. 10 units at local speed 2
		// gives 5.
		return _localTargetTimer;
	}

	public void ShiftTo(Vector3 target, float moveSpeed)
	{
		_target = target;
		_hasTarget = true;
		_turnSpeed = 0f;
		_moveSpeed = speed * moveSpeed;
		_rotateToTarget = false;
		SelectLocalTarget();
	}

	public void Stop()
	{
		_localSpeed = 0f;
		_hasTarget = false;

		if (OnStoped != null)
		{
		  OnStoped();
		}
	}

	public event Action OnStoped;

	public void Tick(float deltaTime)
	{
		if (!_hasTarget)
		{
			return;
		}

		Size = bodySize;

		// Arrival is time based: the agent stops once the leg's countdown reaches zero, not when
		// it reaches the point.
		if (_localTargetTimer > 0f)
		{
			_localTargetTimer -= deltaTime;
		}
		else if (OnAtTarget())
		{
			Stop();
			return;
		}

		Vector3 diff = (_target - Position).normalized;

		if (_rotateToTarget)
		{
			// The agent turns only when it is more than about 8 degrees off target, and
			// RotateTowards limits the turn to _turnSpeed degrees per second. Since the body
			// always moves along its current forward, the paths curve.
			if (Vector3.Dot(transform.forward, diff) < 0.99f)
			{
				Quaternion targetRotation = Quaternion.LookRotation(diff, Vector3.up);
				targetRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, _turnSpeed * deltaTime);
				transform.rotation = targetRotation;
			}

			// apply speed immediately
			float offset = _localSpeed * deltaTime;
			transform.position += transform.forward * offset;
		}
		else
		{
			float offset = _localSpeed * deltaTime;
			transform.position += _dirToTarget * offset;
		}
		Position = transform.position;
	}

	private bool OnAtTarget()
	{
		return true;
	}

	private void SelectLocalTarget()
	{
		// Local speed is jittered on each leg, e.g. _moveSpeed 2 with speedScale 0.2 gives 1.6 to
		// 2.4.
		_localSpeed = _moveSpeed * UnityEngine.Random.Range(1f - speedScale, 1f + speedScale);

		Vector3 diff = _target - Position;
		float dist = diff.magnitude;
		diff.Normalize();

		Ray ray = new Ray(this.Position, diff);
		_wasCollision = false;
		_inCollision = false;

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, dist, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
		{
			// A ray hit moves the target back by bodySize from the hit point, e.g. a hit at 6 with
			// bodySize 1 leaves 5 units.
			dist = hit.distance - bodySize;
			_target = Position + diff * dist;
			_wasCollision = true;
		}

		// With no room left the agent stays in place, and the zero timer makes the next Tick stop
		// it, which raises OnStoped.
		if (bodySize >= dist)
		{
			_target = Position;
			_dirToTarget = transform.forward;
			_localTargetTimer = 0f;
			_wasCollision = true;
		}
		else
		{
			_inCollision = Physics.CheckSphere(Position, bodySize, LayerMask.GetMask("Default"));

			// The sphere cast finds obstacles beside the path that the thin ray missed, and
			// shortens the leg to half a body before the hit.
			if (Physics.SphereCast(ray, bodySize, out hit, dist, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
			{
				_target = Position + diff * (hit.distance - bodySize * 0.5f);
				_wasCollision = true;
			}
			else
			{
				_wasCollision = false;
			}

			diff = _target - Position;
			float finallDist = diff.magnitude;

			_dirToTarget = diff / finallDist;
			_localTargetTimer = finallDist / _localSpeed;
		}
	}

	public SchedulePriority Priority
	{
		get
		{
			return SchedulePriority.Dynamic;
		}
	}

	#region Data

	private float bodySize;

	[Header("Body setup")]
	public float rotateSpeed;
	public float speed;

	private bool _hasTarget;
	private bool _rotateToTarget;
	private float _moveSpeed;
	private float _turnSpeed;
	private Vector3 _target;
	private Vector3 _dirToTarget;
	private float _localTargetTimer;
	private float _localSpeed;
	private bool _wasCollision;
	private bool _inCollision;

	[Header("Randomize")]
	public float delayMin = 0.5f;
	public float delayMax = 1.5f;

	public float positionScale = 1.0f;
	[Range(0, 1)]
	public float speedScale = 0.2f;
	#endregion
	#region Gizmos

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, bodySize);
		if (_hasTarget)
		{
			if (_inCollision)
			{
				Gizmos.color = Color.red;
			}
			else
			{
				Gizmos.color = _wasCollision ? Color.yellow : Color.white;
			}

			Gizmos.DrawLine(Position, _target);
		}
	}

	#endregion
}
