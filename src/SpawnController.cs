/*
 * Streams placed objects in and out of the scene around the player, using SimplePool. A coroutine
 * calls UpdateSpawn repeatedly. While the queue holds entries, it spawns one per frame. Once the
 * queue is empty, it scans every object, unloading spawned ones beyond unloadRadius and queuing
 * unspawned ones within loadRadius, then waits a second if nothing was queued. Kill marks an
 * object dead so it is never reloaded until ReviveDead, and _aliveObjects tracks the pooled
 * instances that are currently out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnController : MonoBehaviour
{
    [Header("Balancing")]
    public Transform player;

    [Header("Generation")]
	public SpawnConfig config;
	[SerializeField]
    protected List<ObjectInfo> _objects;
    public List<ObjectInfo> Objects
    {
        get
        {
            return _objects;
        }
    }

    [Serializable]
    public class ObjectInfo
    {
        public Vector3 pos;
        public int spawnIndex;
        public int packId;

        public Poolable obj { get; set; }

        public bool isDead { get; set; }
        /// <summary>
        /// Dead entries count as spawned, so the scan never queues them.
        /// </summary>
        public bool isSpawned
        {
            get
            {
                return isDead || obj != null;
            }
        }

        /// <summary>
        /// Uses the live instance's position while it exists, so an object that has moved is
        /// measured where it is now.
        /// </summary>
        public Vector3 GetActualPosition()
        {
            return obj != null ? obj.transform.position : pos;
        }
    }

    /// <summary>
    /// The gap between the two radii keeps objects from flickering: one loaded at 100 stays loaded
    /// until it is 150 away.
    /// </summary>
    public float loadRadius = 100; 
    public float unloadRadius = 150;

    private Terrain _terrain;
    private List<ObjectInfo> _aliveObjects = new List<ObjectInfo>(300);
    private Queue<ObjectInfo> _toSpawn = new Queue<ObjectInfo>();

    public static SpawnController Instance { get; private set; }

    public int AliveCount
    {
        get
        {
            return _aliveObjects.Count;
        }
    }

    public int TotalCount
    {
        get
        {
            return _objects.Count;
        }
    }

    public bool IsSpawning { get; private set; }

    void Awake()
    {
        // Clears the pool in Awake, before any Start can spawn into it.
        SimplePool.Clear();
    }

    void Start ()
    {
        Instance = this;
        _terrain = Terrain.activeTerrain;

		if (_objects.Count == 0)
		{
			Debug.LogError("SpawnController objects is null! Click 'Populate' in editor to fix it.");
			return;
		}
        StartCoroutine(Spawning());
    }

    IEnumerator Spawning()
    {
        while (true)
        {
            // Spawning yields one frame per object, spreading the work; an idle scan waits one
            // second.
            IsSpawning = UpdateSpawn();
            if (IsSpawning)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
        }
    }

    public void ReviveDead()
    {
        // Revived objects are queued on the next scan if they are within loadRadius.
        _objects.ForEach(o => o.isDead = false);
    }

    public void Kill(Poolable obj)
    {
        // Linear search over alive entries only; an object that is not tracked is ignored.
        ObjectInfo info = _aliveObjects.Find(x => x.obj == obj);
        if (info != null)
        {
            info.isDead = true;
            Unload(info);
        }
    }

    bool UpdateSpawn()
    {
        // The queue is drained before the next scan, so an entry is never queued twice.
        if (_toSpawn.Count > 0)
        {
            var obj = _toSpawn.Dequeue();
            Spawn(obj);
            _aliveObjects.Add(obj);
            return true;
        }
        else
        {
            var playerPos = player.position;
            for (int i = 0, len = _objects.Count; i < len; ++i)
            {
                var info = _objects[i];
                if (info.isDead)
                    continue;

                var distance = Vector3.Distance(playerPos, info.GetActualPosition());
                if (info.isSpawned && distance >= unloadRadius)
                {
                    Unload(info);
                }
                else if (!info.isSpawned && distance <= loadRadius)
                {
                    _toSpawn.Enqueue(info);
                }
            }
            return _toSpawn.Count > 0;
        }
    }

    void Spawn(ObjectInfo obj)
    {
        var templates = config.spawnables[obj.spawnIndex].templates;
        // Picks one of the entry's templates at random; the integer Random.Range excludes its
        // maximum.
        var template = templates[UnityEngine.Random.Range(0, templates.Length)];

        obj.obj = SimplePool.Create(template, obj.pos, Quaternion.identity);
        // Fish get the packId as their seed, so members of the same pack share a seed.
        if (obj.obj is XFish)
        {
            (obj.obj as XFish).SetSeed(obj.packId);
        }
    }

    void Unload(ObjectInfo obj)
    {
        // Clearing the reference makes isSpawned false again, unless the entry is dead.
        _aliveObjects.Remove(obj);
        SimplePool.Release(obj.obj);
        obj.obj = null;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(player.position, loadRadius);
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(player.position, unloadRadius);
    }
}
