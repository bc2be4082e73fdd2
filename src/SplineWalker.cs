/*
 * Moves the object along a spline every frame with a wandering speed and offset. A coroutine keeps
 * picking random targets for lap duration and offset. Update eases toward these targets, so the
 * motion changes smoothly. mode decides whether progress stops at the end, wraps around or bounces
 * back.
 */
using UnityEngine;
using System.Collections;

public class SplineWalker : MonoBehaviour
{


	public BezierSpline spline;



	public float durationMin;
	public float durationMax;



	public float distorsion;
	public bool randomShaft;

	public bool lookForward;

	public SplineWalkerMode mode;

	private float _progress;
	private bool goingForward = true;

	private Vector3 _offset;
	private Vector3 _targetOffset;

	private float _randomizeDuration;
	private float _targetDuration;
	private float _duration;

	private Vector3 _lookOffset;
	private Animator _animator;
	public float animationSpeed = 1f;

	public float randomizeQuick = 3f;
	public float randomizeSlow = 5f;

	void Start()
	{
		StartCoroutine(Randomization());
		// StartCoroutine runs up to the first yield at once, so the targets are already set here.
		_duration = _targetDuration;
		_offset = _targetOffset;

		if(randomShaft)
		{
			_progress = Random.Range(0f, 1f);
		}

		_animator = GetComponentInChildren<Animator>();
	}

	void Update()
	{
		// The easing rate is deltaTime divided by the current randomize period, so longer periods
		// drift more gently.
		_duration = Mathf.Lerp(_duration, _targetDuration, Time.deltaTime / _randomizeDuration);

		if(_animator)
		{
			// A shorter lap plays the animation faster: the factor is 1 at durationMax and 1.5 at
			// half of it.
			_animator.SetFloat("speed", animationSpeed * (2f - _duration / durationMax));
		}

		if (goingForward)
		{
			_progress += Time.deltaTime / _duration;
			if (_progress > 1f)
			{
				if (mode == SplineWalkerMode.Once)
				{
					_progress = 1f;
				}
				else if (mode == SplineWalkerMode.Loop)
				{
					_progress -= 1f;
				}
				else
				{
					// Ping-pong reflects the overshoot: progress of 1.02 becomes 0.98 and the
					// walker turns back.
					_progress = 2f - _progress;
					goingForward = false;
				}
			}
		}
		else
		{
			_progress -= Time.deltaTime / _duration;
			if (_progress < 0f)
			{
				_progress = -_progress;
				goingForward = true;
			}
		}

		_offset = Vector3.Lerp(_offset, _targetOffset, Time.deltaTime / _randomizeDuration);
		Vector3 position = spline.GetPoint(_progress);
		position += _offset;
		transform.position = position;

		if (lookForward)
		{
			_lookOffset = Vector3.Lerp(_lookOffset, _targetOffset - _offset, Time.deltaTime);
			transform.LookAt(position + (distorsion != 0f ? _lookOffset / distorsion : Vector3.zero) + 2f * spline.GetDirection(_progress));
		}
	}

	IEnumerator Randomization()
	{
		while (true)
		{
			_targetDuration = Random.Range(durationMin, durationMax);
			_targetOffset = Random.insideUnitSphere * distorsion;
			_randomizeDuration = Random.Range(randomizeQuick, randomizeSlow);

			yield return new WaitForSeconds(_randomizeDuration);
		}
	}
}
