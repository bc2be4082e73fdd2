// Stand-in for the Google VR SDK's GvrHead: turns its object to the head orientation the host feeds, while trackRotation is on.
using UnityEngine;

public class GvrHead : MonoBehaviour
{
    public static Quaternion HeadRotation = Quaternion.identity;
    public bool trackRotation = true;

    void Update()
    {
        if (trackRotation) transform.localRotation = HeadRotation;
    }
}
