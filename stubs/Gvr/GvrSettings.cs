// Stand-in for the Google VR SDK's GvrSettings: the viewer platform, which the host sets (Daydream or Cardboard).
public static class GvrSettings
{
    public enum ViewerPlatformType { Error = -1, Cardboard, Daydream }

    public static ViewerPlatformType ViewerPlatform { get; set; }
}
