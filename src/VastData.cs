/*
 * Plain data holders that the parser fills. VastData carries one Ad element's fields, and
 * VastMediaFile carries one MediaFile entry together with the duration and skip offset of its
 * Linear creative. LogProperties writes every field at developer level, and the media files at
 * info level through ToString.
 */
using System.Collections.Generic;
using Quarafen.Internal;
using System.Linq;

/// <summary>
/// Data class for deserializing XML format VAST documents
/// </summary>
public class VastData {
    public VastAdType adType;
    public string adSystem;
    public string adTitle;
    /// <summary>
    /// Set only for Wrapper ads, from their VASTAdTagURI element.
    /// </summary>
    public string vastAdTagUri;
    public string clickThroughUri;
    public List<string> errorUris;
    public List<string> impressionUris;
    //Events in supported iteration required by usercontext implementation
    public Dictionary<VastEventType, string> trackingUris;
    /// <summary>
    /// Null when the ad has no Linear creative, because the parser creates this list only inside
    /// its creative loop.
    /// </summary>
    public List<string> clickTrackingUris;
    /// <summary>
    /// Stays empty for Wrapper ads, since the parser reads media files only for InLine ads.
    /// </summary>
    public List<VastMediaFile> mediaFiles;

    /// <summary>
    /// Every list and the dictionary must be non-null, since each is enumerated without a check.
    /// </summary>
    public void LogProperties() {
        QuarafenLogger.LogDeveloper("****Logging VAST Properties****");
        QuarafenLogger.LogDeveloper(string.Format("adType:{0}", adType));
        QuarafenLogger.LogDeveloper(string.Format("adSystem:{0}", adSystem));
        QuarafenLogger.LogDeveloper(string.Format("adTitle:{0}", adTitle));
        QuarafenLogger.LogDeveloper(string.Format("vastAdTagURI:{0}", vastAdTagUri));
        foreach (string errorUri in errorUris) {

            QuarafenLogger.LogDeveloper(string.Format("errorURI:{0}", errorUri));
        }
        foreach (string impressionUri in impressionUris) {
            QuarafenLogger.LogDeveloper(string.Format("impressionURI:{0}", impressionUri));
        }
        var vastTrackingEvents = trackingUris.Keys.ToList();
        foreach (VastEventType trackingEvent in vastTrackingEvents) {
            QuarafenLogger.LogDeveloper(string.Format("trackingEvent: {0} | URI: {1}", trackingEvent, trackingUris[trackingEvent]));
        }
        QuarafenLogger.LogDeveloper(string.Format("clickThroughURI: {0}", clickThroughUri));
        foreach (string clickTrackingUri in clickTrackingUris) {
            QuarafenLogger.LogDeveloper(string.Format("clickTrackingURI: {0}", clickTrackingUri));
        }
        foreach (var mediaFile in mediaFiles) {
            QuarafenLogger.LogInfo(mediaFile.ToString());
        }
        QuarafenLogger.LogDeveloper("****End VAST Properties****");
    }
}


public class VastMediaFile{
    public string mediaURI;
    public string delivery;
    public string type;
    /// <summary>
    /// Bitrate, width and height are 0 when the attribute is missing or not an integer;
    /// SelectMediaFile reads a 0 bitrate as absent.
    /// </summary>
    public int bitrate;
    public int width;
    public int height;
    public bool scalable;
    /// <summary>
    /// Zero when the Duration text cannot be parsed.
    /// </summary>
    public System.TimeSpan duration;
    /// <summary>
    /// Zero unless skipoffset is a plain number; text such as 00:00:05 fails float parsing and
    /// leaves 0.
    /// </summary>
    public float skipOffset;

    public VastMediaFile(string mediaURI, string delivery, string type, int bitrate, int width, int height, bool scalable, System.TimeSpan duration, float skipOffset){
        this.mediaURI = mediaURI;
        this.delivery = delivery;
        this.type = type;
        this.bitrate = bitrate;
        this.width = width;
        this.height = height;
        this.scalable = scalable;
        this.duration = duration;
        this.skipOffset = skipOffset;
    }
    /// <summary>
    /// Prints the duration in milliseconds, so a 30-second file shows 30000.
    /// </summary>
    public override string ToString() {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("----VAST Media File----");
        sb.AppendLine(string.Format("mediaURI:{0}", mediaURI));
        sb.AppendLine(string.Format("delivery:{0}", delivery));
        sb.AppendLine(string.Format("type:{0}", type));
        sb.AppendLine(string.Format("bitrate:{0}", bitrate));
        sb.AppendLine(string.Format("width:{0}", width));
        sb.AppendLine(string.Format("height:{0}", height));
        sb.AppendLine(string.Format("scalable:{0}", scalable));
        sb.AppendLine(string.Format("duration:{0}", duration.TotalMilliseconds));
        sb.AppendLine(string.Format("skipOffset:{0}", skipOffset));
        sb.AppendLine("---- End Vast Media File----");
        return sb.ToString();
    }
}
