using UnityEngine;

public class Shark : BaseSchedulable
{
	public float speed = 2f;
	public float turnSpeed = 2f;

	private Vector3 _target;
	private bool _hasTarget;

	public void MoveTo(Vector3 target)
	{
		_target = target;
		_hasTarget = true;
	}

	public override void Tick(float deltaTime)
	{
		if (!_hasTarget)
		{
			return;
		}

		Vector3 toTarget = _target - transform.position;
		if (toTarget != Vector3.zero)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTarget), turnSpeed * deltaTime);
		}
		transform.position = Vector3.MoveTowards(transform.position, _target, speed * deltaTime);
	}
}
