/*
 * Posts an Android notification by passing the current Unity activity, a title, message, url and a
 * fixed activity class name to a static Java helper. The static counter gives each call in the
 * process a new id, starting at 0, and is shared across instances.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public class AndroidNotification : INotification
    {
        static int UNIQUE_NOTIFICATION_ID = 0;

        public AndroidNotification()
        {

        }

        public void SendNotification(string title, string message, string url)
        {
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            string packageName = "com.unity3d.player.UnityPlayerNativeActivity";

            AndroidJavaClass notificationHelper = new AndroidJavaClass("io.quarafen.notificationhelper.NotificationHelper");
            notificationHelper.CallStatic("SendNotification", activity, UNIQUE_NOTIFICATION_ID++, title, message, url, packageName);
        }
    }
}
