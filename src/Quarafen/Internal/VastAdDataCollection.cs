/*
 * Holds the wrapper ads followed on the way to an inline ad, plus that inline ad, and derives what
 * playback needs from them. A caller fills wrappers and inline first. ResolveMediaFile then picks
 * the MP4 whose URL and duration the properties expose, and InitTrackingUrls merges each event
 * type's URLs from every level into one de-duplicated list. InitTrackingUrls adds keys with
 * Dictionary.Add, so it can run only once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;   

namespace Quarafen.Internal {
    public class VastAdDataCollection {
        public const int MAX_VAST_RETRIES = 5;
        /// <summary>
        /// Thresholds for SelectMediaFile: a file with a bitrate must reach 700, and a file without
        /// one (bitrate 0) must be at least 800 wide.
        /// </summary>
        const int MIN_BITRATE = 700;
        const int MIN_WIDTH = 800;

        public List<VastData> wrappers;
        public VastData inline;
        public Dictionary<VastEventType, List<string>> trackingUrlsByType;
        public int retryCount = 0;

        private VastMediaFile _resolvedMediaFile;

        public VastAdDataCollection() {
            wrappers = new List<VastData>();
            trackingUrlsByType = new Dictionary<VastEventType, List<string>>();
        }

        /// <summary>
        /// Gives placeholder text instead of null until a media file has been resolved.
        /// </summary>
        public string sourceUrl {
            get { return _resolvedMediaFile != null ? _resolvedMediaFile.mediaURI : "Unresolved Source Url"; }
        }

        /// <summary>
        /// Needs a successful ResolveMediaFile first; the value is the Linear Duration the parser
        /// copied into every media file of the creative, so 00:00:30 gives 30.
        /// </summary>
        public float duration {
            get { return (float)this._resolvedMediaFile.duration.TotalSeconds; }
        }

        /// <summary>
        /// Runs the resolver that will check which video file should
        /// be used to play the AD
        /// </summary>
        /// <returns></returns>
        public bool ResolveMediaFile() {
            return SelectMediaFile();
        }

        /// <summary>
        /// Selects the media file based on bitrate or width. In the absence of 
        /// bitrate info it would select based on width as a largest sized file is
        /// more likely to be higher quality version. 
        /// Only MP4 video is supported at this time. 
        /// </summary>
        /// <returns></returns>
        private bool SelectMediaFile() {
            // Only an exact "video/mp4" type qualifies. Sorting ascending by bitrate then width
            // puts files without a bitrate (0) first, and the loop below takes the lowest entry
            // that clears its threshold.
            List<VastMediaFile> mediaFilesByQuality = inline.mediaFiles
                .Where(mf => mf.type.Equals("video/mp4"))
                .OrderBy(mf => mf.bitrate)
                .ThenBy(mf => mf.width)
                .ToList();

            // A single MP4 is used whatever its bitrate or width; with no MP4 at all no file is
            // chosen here.
            if (mediaFilesByQuality.Count == 1) {
                _resolvedMediaFile = mediaFilesByQuality[0];
            } else if (mediaFilesByQuality.Count > 1){
                // Example: bitrates 500, 900 and 1500 pick 900; widths 640 and 1280 with no
                // bitrate pick 1280; if no file passes, none is chosen and false is returned.
                foreach (var mediaFile in mediaFilesByQuality) {
                    if (mediaFile.bitrate != 0){
                        if(mediaFile.bitrate >= MIN_BITRATE) {
                            _resolvedMediaFile = mediaFile;
                            break;
                        }
                    } else {
                        if(mediaFile.width >= MIN_WIDTH) {
                            _resolvedMediaFile = mediaFile;
                            break;
                        }
                    }
                }
            }

            return _resolvedMediaFile != null;
        }

        /// <summary>
        /// Initalize Tracking Urls allows us to consolidate urls
        /// for a specified TrackingEvent Type and associate them to an event
        /// without knowing if it is available in the parent Wrapper AdData or 
        /// the Inline AdData ahead of time
        /// </summary>
        public void InitTrackingUrls() {
            // Every enum value except the default gets a key, even one with no URLs, so lookups by
            // event type always find a list; wrapper URLs are added before the inline ones, in
            // list order.
            IEnumerable<VastEventType> eventTypes = Enum.GetValues(typeof(VastEventType)).Cast<VastEventType>();

            foreach (var eventType in eventTypes) {
                if (eventType == default(VastEventType)) {
                    continue;
                }
                trackingUrlsByType.Add(eventType, new List<string>());
                foreach (var wrapper in wrappers) {
                    CheckEventUrls(eventType, wrapper);
                }
                CheckEventUrls(eventType, inline);
            }
        }

        /// <summary>
        /// Check which urls are available on the supplied vastdata 
        /// for the specified tracking event type. Only add unique urls to 
        /// our collection.
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="vastData"></param>
        private void CheckEventUrls(VastEventType eventType, VastData vastData) {
            List<string> urls = GetEventUrls(eventType, vastData);
            // A null list, from an unsupported event type or a list the parser never created,
            // counts as empty.
            if (urls == null)
                urls = new List<string>();

            var eventTrackingUrls = trackingUrlsByType[eventType];

            foreach (var url in urls) {
                // Duplicates are dropped by exact string comparison, so the first occurrence keeps
                // its position.
                if (eventTrackingUrls.IndexOf(url) == -1) {
                    eventTrackingUrls.Add(url);
                }
            }
        }

        private List<string> GetEventUrls(VastEventType eventType, VastData vastData) {
            switch (eventType) {
                case VastEventType.Error:
                    return vastData.errorUris;
                case VastEventType.Impression:
                    return vastData.impressionUris;
                case VastEventType.ClickTracking:
                    return vastData.clickTrackingUris;
                case VastEventType.CreativeView:
                case VastEventType.Start:
                case VastEventType.Midpoint:
                case VastEventType.FirstQuartile:
                case VastEventType.SecondQuartile:
                case VastEventType.ThirdQuartile:
                case VastEventType.FourthQuartile:
                case VastEventType.Complete:
                    // Each VastData holds at most one URL per playback event, so these cases give
                    // a list of zero or one entry.
                    var trackingUrlList = new List<string>();
                    if(vastData.trackingUris.ContainsKey(eventType)){
                        trackingUrlList.Add(vastData.trackingUris[eventType]);
                    }
                    return trackingUrlList;
                default:
                    QuarafenLogger.LogWarning(string.Format("VastAdData encountered unsupported event type {0} while sorting through tracking event urls.", eventType));
                    return null;
            }
        }
    }
}
