/*
 * Windows notification handler that ignores the title and message and opens url with Process.Start
 * only when it parses as an absolute http or https URI; anything else is dropped silently.
 */
using System;
using UnityEngine;
using System.Diagnostics;

namespace Quarafen.Internal
{
    public class WindowsNotification : INotification
    {
        public WindowsNotification()
        {

        }

        public void SendNotification(string title, string message, string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(url);
            }
        }
    }
}
