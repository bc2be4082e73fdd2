// Stand-in for the Google VR SDK's pointers: GvrBasePointer, GvrReticlePointer, GvrLaserPointer and GvrPointerManager, which holds the main pointer.
using UnityEngine;

public abstract class GvrBasePointer : MonoBehaviour
{
    public void SetAsMainPointer() { GvrPointerManager.Pointer = this; }
}

public class GvrReticlePointer : GvrBasePointer { }

public class GvrLaserPointer : GvrBasePointer { }

public static class GvrPointerManager
{
    public static GvrBasePointer Pointer { get; set; }
}
