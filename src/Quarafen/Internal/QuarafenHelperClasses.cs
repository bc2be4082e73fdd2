/*
 * Declares the VAST tracking event kinds and the interfaces for trackable VAST objects and for
 * sending notifications. It also holds the delegate signatures for ad readiness, prefab downloads,
 * initialization, placement updates, remote responses and video loading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quarafen.Internal
{
    public enum VastEventType
    {
        /// <summary>
        /// Unsupported has value 0, so a default or uninitialized VastEventType reads as
        /// unsupported.
        /// </summary>
        Unsupported,
        Impression,
        ClickTracking,
        Error,
        CreativeView,
        Start,
        Midpoint,
        FirstQuartile,
        SecondQuartile,
        ThirdQuartile,
        FourthQuartile,
        Complete
    }

    /// Common interface for VAST objects that can be tracked:
    /// <Impression> and <Tracking> must support this interface.
    ///
    public interface IVastEvent
    {
        VastEventType trackingEventType { get; }
        List<string> trackingUrls { get; }
    }

    public interface INotification
    {
        void SendNotification(string title, string message, string url);
    }

    public delegate void AdUnitReadyHandler(AdUnit adUnit);

    public delegate void DownloadHandler(GameObject prefab);

    public delegate void GenericHandler();

    public delegate void InitializationHandler(string apiKey, string appId, InternalStreamMode streamMode);

    public delegate void PlacementUpdateHandler(bool isSandbox);

    public delegate void ResponseHandler(RemoteResponseData response, RemoteOriginData origin);

    public delegate void VideoLoadCompleteHandler(string fileLocation);

    /// <summary>
    /// Byte counts are long, so files larger than 2 GB do not overflow the progress values.
    /// </summary>
    public delegate void VideoLoadProgressHandler(long bytesLoaded, long bytesTotal);
}
