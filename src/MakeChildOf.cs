/*
 * Reparents this object under parent at Start, keeping its world position, rotation and scale.
 */
using UnityEngine;

public class MakeChildOf : MonoBehaviour {

    public Transform parent = null;

    void Start()
    {
        transform.SetParent(parent, true);   
    }
}
