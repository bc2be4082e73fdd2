namespace Quarafen.Internal
{
    public static class PlatformServices
    {
        static INotification notificationService;

        public static void Initialize()
        {
#if (UNITY_ANDROID)
            notificationService = new AndroidNotification();
#elif (UNITY_STANDALONE_WIN)
            notificationService = new WindowsNotification();
#endif
        }

        public static void SendNotification(string title, string message, string url)
        {
            if (notificationService != null)
            {
                notificationService.SendNotification(title, message, url);
            }
            else
            {
                QuarafenLogger.LogWarning("Current platform doesn't support local notifications");
            }
        }
    }
}
