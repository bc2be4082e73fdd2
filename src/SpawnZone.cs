/*
 * A trigger volume linked to its parent SpawnLocation and SpawnController that can return a random
 * point inside itself. Populate logs the zone's name. Unload has an empty body.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SpawnZone : MonoBehaviour 
{
    public SpawnLocation loc { get; set; }

    SpawnController controller;

    Collider _collider;

    void Start()
    {
        _collider = GetComponent<Collider>();
        // Forced to be a trigger so SpawnTrigger receives enter and exit events.
        _collider.isTrigger = true;
        loc = GetComponentInParent<SpawnLocation>();
        controller = GetComponentInParent<SpawnController>();
    }

    public Vector3 GetRandomPoint()
    {
        if (_collider is SphereCollider)
        {
            var sphere = (SphereCollider)_collider;
            // The point is sampled in local space and then transformed, so the object's position,
            // rotation and scale apply.
            return sphere.transform.TransformPoint(sphere.center + UnityEngine.Random.insideUnitSphere * sphere.radius);
        }
        else
        {
            // Other colliders are sampled uniformly within their world-space axis-aligned bounds.
            var box = _collider.bounds;
            Vector3 v = Vector3.zero;
            v.x = UnityEngine.Random.Range(box.min.x, box.max.x);
            v.y = UnityEngine.Random.Range(box.min.y, box.max.y);
            v.z = UnityEngine.Random.Range(box.min.z, box.max.z);
            return v;
        }
    }

    public void Populate()
    {
        Debug.Log("Load - " + name);
    }

    public void Unload()
    {
    }
}
