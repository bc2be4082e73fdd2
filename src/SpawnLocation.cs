/*
 * Marker component that returns the first collider on itself or its children.
 */
using UnityEngine;

public class SpawnLocation : MonoBehaviour
{
    public Collider GetCollider()
    {
        return GetComponentInChildren<Collider>();
    }
}
