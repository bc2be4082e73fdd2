/*
 * Keeps this object at the world offset from target that it had at start, and follows only
 * target's position. If the object was parented to target, it is detached.
 */
using UnityEngine;

public class LinkPosition : MonoBehaviour
{
    public Transform target;

    private Vector3 offset;

    void Start()
    {
        this.offset = this.transform.position - this.target.position;
        if (this.transform.parent == this.target)
        {
            this.transform.parent = null;
        }
    }

    void LateUpdate()
    {
        this.transform.position = this.target.position + this.offset;
    }
}
