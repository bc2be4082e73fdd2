/*
 * Drives one fish: it sizes a FishNavAgent from the fish's collider bounds, runs one Goal at a
 * time, and keeps the fish placed in WorldGrid. The Tracking coroutine started on enable waits one
 * frame, records the start position as the idle origin, enters the idle goal and registers with
 * Scheduler. After that, Tick forwards to the current goal's Update and the grid cell is refreshed
 * every second. Goals change only through SetGoal, which passes ToIdle as each goal's interrupt
 * callback, so a goal that interrupts itself returns the fish to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Controls all data and goals.</summary>
public class BaseFishAI : MonoBehaviour, IWorldObject, ISchedulable, IPriorityCallback
{
	public static int count = 0;

	private void OnEnable()
	{
		count++;
		// The agent must be on the same object; Setup runs here so Size is valid before any goal
		// or grid query reads it.
		agent = GetComponent<FishNavAgent>();
		agent.Setup(GetBounds());
		// OnStoped fires on every agent Stop, including arrival, and is routed to the current
		// goal's OnFailed.
		agent.OnStoped += Agent_OnUnreachable;
		_curGoal = null;
		StartCoroutine(Tracking());
	}

	private void OnDisable()
	{
		count--;
		agent.OnStoped -= Agent_OnUnreachable;
		if (_curGoal != null)
		{
			_curGoal.Stop();
			_curGoal = null;
		}
		WorldGrid.Untrack(this);
		StopAllCoroutines();
		Scheduler.Unregister(this);
	}

	private void Agent_OnUnreachable()
	{
		if (_curGoal != null)
		{
			_curGoal.OnFailed();
		}
	}

	#region IWorldObject

	string IWorldObject.name
	{
		get
		{
			return base.name;
		}
	}
	public FishNavAgent agent { get; private set; }

	public Vector3 OriginLocation { get; private set; }

	public Vector3 Position
	{
		get
		{
			return agent.Position;
		}
	}

	public float Size
	{
		get
		{
			return agent.Size;
		}
	}

	public WorldGrid.Cell? Cell { get; set; }

	public void SetSeed(int seed)
	{
		idle.SetSeed(seed);
	}

	#endregion

	#region ISchedulable

	Transform ISchedulable.transform
	{
		get
		{
			return base.transform;
		}
	}

	public void Tick(float deltaTime)
	{
		if (_curGoal != null)
		{
			_curGoal.Update();
		}
	}

	public SchedulePriority Priority
	{
		get
		{
			return SchedulePriority.Low;
		}
	}

	#endregion

	public virtual Bounds GetBounds()
	{
		Collider c = GetComponentInChildren<Collider>();
		if (c == null)
		{
			Debug.LogError("Fish AI can't know size of fish - renderer not found");
			return new Bounds();
		}
		Bounds result = c.bounds;
		// Expand grows the size by squadSize on each axis, e.g. a 1×1×1 collider with squadSize 2
		// becomes 3×3×3.
		if (isSquad)
		{
			result.Expand(squadSize);
		}
		return result;
	}

	#region Goals

	public void Attack(IWorldObject obj)
	{
		attack.Init(obj);
		SetGoal(attack);
	}

	public void ToIdle()
	{
		SetGoal(idle);
	}

	public void FearFrom(Vector3 sourcePos)
	{
		fear.Init(sourcePos);
		SetGoal(fear);
	}

	private void SetGoal(Goal goal)
	{
		if (_curGoal != null)
		{
			_curGoal.Stop();
		}
		_curGoal = goal;
		_curGoal.Start(this, ToIdle);
		curGoal = _curGoal.GetType().Name;
	}

	#endregion

	// tracking in world grid
	private IEnumerator Tracking()
	{
		yield return null;
		OriginLocation = transform.position;

		SetGoal(idle);
		Scheduler.Register(this);

		while (true)
		{
			WorldGrid.Track(this);
			yield return new WaitForSeconds(1.0f);
		}
	}

	public const float FEAR_RANGE = 5.0f;
	public static List<IWorldObject> closeObjects = new List<IWorldObject>();
	/// <summary>
	/// Makes each tracked fish within size × FEAR_RANGE of pos flee (size 2 gives a radius of 10),
	/// but only if it is no larger than size and not exactly at pos. closeObjects is a shared
	/// buffer that IdleGoal also uses, so it is cleared after use.
	/// </summary>
	public static void OnDanger(Vector3 pos, float size)
	{
		// find all fishes in range
		WorldGrid.Instance.GetClosest(pos, size * FEAR_RANGE, closeObjects);
		if (closeObjects.Count > 0)
		{
			// call fear on them
			foreach (var go in closeObjects)
			{
				var f = go as BaseFishAI;
				if (f != null && f.Size <= size && f.Position != pos)
				{
					f.FearFrom(pos);
				}
			}
		}
		closeObjects.Clear();
	}

	#region fake scheduler tick

	public SchedulePriority CurrentPriority { get; private set; }

	public void OnPriorityChanged(SchedulePriority priority)
	{
		CurrentPriority = priority;
	}

	#endregion

	[Header("Bounds")]
	public bool isSquad;
	public float squadSize = 2f;

	[Header("AI")]
	public IdleGoal idle;
	public FearGoal fear;
	public AttackGoal attack;

	[Header("Debug")]
	public string curGoal;
	private Goal _curGoal;
}
