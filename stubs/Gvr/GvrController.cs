// Stand-in for the Google VR SDK's GvrController: the Daydream controller's buttons, which the host presses.
using UnityEngine;

public static class GvrController
{
    static int appButtonFrame = -1;

    public static bool ClickButton { get; set; }
    public static bool AppButtonDown { get { return Time.frameCount == appButtonFrame; } }

    public static void PressAppButton() { appButtonFrame = Time.frameCount + 1; }
}
