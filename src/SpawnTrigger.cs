/*
 * When this trigger touches a collider carrying a SpawnZone, it calls the zone's Populate on enter
 * and its Unload on exit, and logs every collider that enters.
 */
using UnityEngine;

public class SpawnTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Trigger - " + other.name, other);
        var zone = other.GetComponent<SpawnZone>();
        if (zone != null)
        {
            zone.Populate();
        }
    }

    void OnTriggerExit(Collider other)
    {
        var zone = other.GetComponent<SpawnZone>();
        if (zone != null)
        {
            zone.Unload();
        }
    }
}
