// Stand-in for Unity's VR settings: no VR device is loaded.
namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static string loadedDeviceName { get { return ""; } }
    }

    public static class VRDevice
    {
        public static string model { get { return ""; } }
    }
}
