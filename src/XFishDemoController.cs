/*
 * Debug input for every FishNavAgent found at Start. Escape stops all agents, 1 calls MoveTo and 2
 * calls ShiftTo toward target, and a left click raises OnDanger at target with fearDistance as the
 * danger size.
 */
using System;
using UnityEngine;

/// <summary>Temp controller, for debug only.</summary>
public class XFishDemoController : MonoBehaviour
{
	private FishNavAgent[] fishes;
	public Transform target;
	public float speed = 1.0f;
	public float fearSpeed = 10f;
	public float fearRotateSpeed = 10f;
	public float fearDistance = 10.0f;

	private void Start()
	{
		// Agents created after Start are not included.
		fishes = GameObject.FindObjectsOfType<FishNavAgent>();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Stop raises each agent's OnStoped, so any attached fish AI treats it as a failed
			// goal.
			Call(x => x.Stop());
		}
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			MoveToTarget();
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			ShiftToTarget();
		}
		if (Input.GetMouseButtonDown(0))
		{
			FearAtTarget();
		}
	}

	private void Call(Action<FishNavAgent> action)
	{
		foreach (var f in fishes)
		{
			action(f);
		}
	}

	private void MoveToTarget()
	{
		Call(f => f.MoveTo(target.position, speed, speed));
	}

	private void ShiftToTarget()
	{
		Call(f => f.ShiftTo(target.position, speed));
	}

	private void FearAtTarget()
	{
		BaseFishAI.OnDanger(target.position, fearDistance);
	}
}
