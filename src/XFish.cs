/*
 * Pooled fish that takes a random size each time it is initialised and starts its swim animation
 * at a random phase. When a collider whose rigidbody carries an XPlayer enters its trigger in
 * Predator mode, it leaves a corpse with its own pose and size, hands itself back through
 * SpawnController.Kill and tells the player. In any other mode it makes its AI flee and tells the player.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class XFish : Poolable
{
    public Corpse corpse;

    public float minScale = 0.5f, maxScale = 2;

    private SpawnController _controller;

    public override void Init()
    {
        base.Init();
        // Uniform scale picked between minScale and maxScale, 0.5 to 2 by default.
        transform.localScale = Vector3.one * Random.Range(minScale, maxScale);
    }
    
    public void SetSeed(int seed)
    {
        var ai = GetComponent<BaseFishAI>();
        if (ai != null) ai.SetSeed(seed);
    }

    // Use this for initialization
    void Start()
    {
        _controller = SpawnController.Instance;

        var anim = GetComponentInChildren<Animator>();
        if (anim != null)
        {
            // A random start point keeps the fish from moving in step.
            anim.Play("Move", 0, Random.Range(0f, 1f));
            return;
        }
        var legacy = GetComponentInChildren<Animation>();
        if(legacy == null)
        {
            Debug.LogError("Fish has no any of Animation & Animator!", gameObject);
            return;
        }
        legacy.Play();

    }


    void OnTriggerEnter(Collider other)
    {
        var rb = other.attachedRigidbody;
        if (rb != null)
        {
            var player = rb.gameObject.GetComponent<XPlayer>();
            if (player != null)
            {
                if (GameManager.Mode != GameMode.Predator)
                {
                    var ai = GetComponent<BaseFishAI>();
                    if (ai != null) ai.FearFrom(player.transform.position);
                    player.OnKill();
                    return;
                }

                var remains = SimplePool.Create(corpse, transform.position, transform.rotation);
                remains.transform.localScale = transform.localScale;
                _controller.Kill(this);

                player.OnKill();
            }
        }
    }

}
