/*
 * Turns a VAST XML string into a VastData by reading the first Ad element only. The Ad's first
 * child names the ad type, and that type name is reused as the element name in every later path,
 * so InLine and Wrapper ads share one set of lookups. Common fields come first. Each Creative with
 * a Linear child then adds tracking and click URLs, and only InLine ads add media files. Missing
 * text and attributes become empty strings, and missing numbers become 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Quarafen.Internal;

/// <summary>
/// VAST document parser. Converts xml returned from the VAST server into an in memory type.
/// </summary>
public class VastParser {
    /// <summary>
    ///  Parse the XML string into a VastData object
    /// </summary>
    /// <param name="xml"></param>
    public static VastData Parse(string xml) {
        var xmlDocument = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities that the document
        // refers to.
        xmlDocument.XmlResolver = null;
        // Malformed XML throws XmlException out of Parse; only a missing Ad element returns null.
        xmlDocument.LoadXml(xml);
        var vastAdData = new VastData();
        //Only ever parse the first "Ad" element, we do not support receiving more than 1 ad. QuarafenAdContext
        //should be defensive against this and never return more than one ad per call.

        var xmlAdNode = xmlDocument.SelectSingleNode("VAST/Ad");
        // Null here means the root is not VAST or it has no Ad child.
        if (xmlAdNode == null) {
            QuarafenLogger.LogDeveloper("Received empty VAST File");
            return null;
        }

        // Anything other than InLine or Wrapper becomes None; the paths below then start with
        // "None", match nothing, and leave the text fields and lists empty.
        vastAdData.adType = GetNodeType(xmlAdNode.FirstChild.Name);

        if (vastAdData.adType == VastAdType.Wrapper) //wrapper ads have a reference to another vast ad tag
            vastAdData.vastAdTagUri = ParseNodeValue(xmlAdNode.SelectSingleNode("Wrapper/VASTAdTagURI"));

        var adTypeName = vastAdData.adType.ToString();
        vastAdData.adSystem = ParseNodeValue(xmlAdNode.SelectSingleNode(string.Format("{0}/AdSystem", adTypeName)));
        vastAdData.adTitle = ParseNodeValue(xmlAdNode.SelectSingleNode(string.Format("{0}/AdTitle", adTypeName)));

        vastAdData.errorUris = new List<string>();
        // Every Error element becomes an entry, empty text included, so the list may hold empty
        // strings.
        var xmlErrorNodes = xmlAdNode.SelectNodes(string.Format("{0}/Error", adTypeName));
        if (xmlErrorNodes != null) {
            foreach (XmlNode xmlErrorNode in xmlErrorNodes) {
                vastAdData.errorUris.Add(ParseNodeValue(xmlErrorNode));
            }
        }
        
        vastAdData.impressionUris = new List<string>();
        var xmlImpressions = xmlAdNode.SelectNodes(string.Format("{0}/Impression", adTypeName));
        if (xmlImpressions != null) {
            foreach (XmlNode xmlImpression in xmlImpressions) {
                vastAdData.impressionUris.Add(ParseNodeValue(xmlImpression));
            }
        }
        
        vastAdData.mediaFiles = new List<VastMediaFile>();
        vastAdData.trackingUris = new Dictionary<VastEventType, string>();

        var xmlCreatives = xmlAdNode.SelectNodes(string.Format("{0}/Creatives/Creative", adTypeName));
        //Creatives contain TrackingEvent and MediaFile nodes that we want to parse out
        foreach (XmlNode xmlCreativeNode in xmlCreatives) {
            //Only interested in creative tags with children tagged "<Linear>
            var xmlLinear = xmlCreativeNode.SelectSingleNode("Linear");
            // Creatives without a Linear child are skipped entirely, tracking URLs included.
            if (xmlLinear == null)
                continue;

            //Parse tracking nodes to get urls for events that we are interested in
            var xmlTrackings = xmlLinear.SelectNodes(".//Tracking");
            // Only the first URL met for an event type is kept; later Tracking elements with the
            // same event are ignored.
            if (xmlTrackings != null && xmlTrackings.Count > 0) {
                foreach (XmlNode xmlTracking in xmlTrackings) {
                    // A missing event attribute gives an empty string, which GetTrackingEvent maps
                    // to Unsupported like any unknown name.
                    var eventType = GetTrackingEvent(ParseAttribute(xmlTracking, "event"));
                    if (eventType == default(VastEventType))
                        continue;
                    if (!vastAdData.trackingUris.ContainsKey(eventType)) {
                        string value = ParseNodeValue(xmlTracking);
                        vastAdData.trackingUris.Add(eventType, value);
                    }
                }
            }

            // The list is recreated for each Linear creative, so the URLs that remain are those
            // gathered on the last one.
            vastAdData.clickTrackingUris = new List<string>();
            var xmlClickTrackingNodes = xmlLinear.SelectNodes(".//ClickTracking");
            if (xmlClickTrackingNodes != null && xmlClickTrackingNodes.Count > 0 ) {
                foreach (XmlNode xmlClickTrackingNode in xmlClickTrackingNodes) {
                    vastAdData.clickTrackingUris.Add(ParseNodeValue(xmlClickTrackingNode));
                }
            }

            // Overwritten by each later creative that finds a ClickThrough, so the last match
            // wins.
            var xmlClickThrough = xmlLinear.SelectSingleNode(".//ClickThrough");
            if(xmlClickThrough != null){
                vastAdData.clickThroughUri = ParseNodeValue(xmlClickThrough);
            }

            if (vastAdData.adType == VastAdType.InLine) { //Wrapper ADs do not contain video media files
                var skipOffset = ParseAttribute(xmlLinear, "skipoffset");
                // TimeSpan.TryParse reads text like 00:00:30.000 as 30 seconds; unparseable or
                // empty text leaves TimeSpan.Zero.
                var mediaFileDuration = ParseNodeValue(xmlLinear.SelectSingleNode("Duration"));
                TimeSpan duration;
                TimeSpan.TryParse(mediaFileDuration, out duration);
                float skipOffsetValue;
                float.TryParse(skipOffset, out skipOffsetValue);
                // The same duration and skip offset are copied into every media file of this
                // creative.
                var xmlMediaFiles = xmlCreativeNode.SelectNodes("Linear/MediaFiles/MediaFile");
                foreach (XmlNode xmlMediaFile in xmlMediaFiles) {
                    var mediaURI = ParseNodeValue(xmlMediaFile);
                    var delivery = ParseAttribute(xmlMediaFile, "delivery");
                    var type = ParseAttribute(xmlMediaFile, "type");
                    int bitrate;
                    // Missing or non-integer attributes leave 0, which SelectMediaFile treats as
                    // no bitrate before judging the file by width.
                    int.TryParse(ParseAttribute(xmlMediaFile, "bitrate"), out bitrate);
                    int width;
                    int.TryParse(ParseAttribute(xmlMediaFile, "width"), out width);
                    int height;
                    int.TryParse(ParseAttribute(xmlMediaFile, "height"), out height);
                    bool scalable;
                    // Only "true" or "false", in any letter case, parse; anything else leaves
                    // false.
                    bool.TryParse(ParseAttribute(xmlMediaFile, "scalable"), out scalable);
                    vastAdData.mediaFiles.Add(new VastMediaFile(mediaURI, delivery, type, bitrate, width, height, scalable, duration, skipOffsetValue));
                }
            }
        }
        return vastAdData;
    }

    /// <summary>
    /// Parses the ad type, the backend does not currently support "NonLinearDisplayAd". 
    /// If we support banners or other overlays in our ad placements we would add the extra types here
    /// and modify the parser to inspect these types as well as handling the new types downstream. 
    /// </summary>
    /// <param name="nodeName">Name of the node.</param>
    /// <returns></returns>
    private static VastAdType GetNodeType(string nodeName) {
        // Compares against the enum member names, case-sensitively, so "Inline" yields None.
        if (nodeName == VastAdType.InLine.ToString())
            return VastAdType.InLine;
        if (nodeName == VastAdType.Wrapper.ToString())
            return VastAdType.Wrapper;
        return VastAdType.None;
    }

    /// <summary>
    /// Fetches the matching vast event. The backend returns its own event types when
    /// parsing the VPAID response into a  VAST document. 
    /// </summary>
    /// <param name="eventString">Event string.</param>
    private static VastEventType GetTrackingEvent(string eventString) {
        // Matching against the event attribute value is exact and case-sensitive.
        switch (eventString) {
            case "creativeView": return VastEventType.CreativeView;
            case "start": return VastEventType.Start;
            case "midpoint": return VastEventType.Midpoint;
            case "firstQuartile": return VastEventType.FirstQuartile;
            case "thirdQuartile": return VastEventType.ThirdQuartile;
            case "fourthQuartile": return VastEventType.FourthQuartile;
            case "complete": return VastEventType.Complete;
            // Any other name, including an empty one, is logged at debug level and mapped to
            // Unsupported.
            default:
                QuarafenLogger.LogDebug(string.Format("VastParser encountered unsupported event type {0}", eventString));
                return VastEventType.Unsupported;
        }
    }

    /// <summary>
    /// Scans the attributes for an exact, case-sensitive name. A missing attribute gives an empty
    /// string rather than null, so the TryParse calls fall back to 0 or false.
    /// </summary>
    private static string ParseAttribute(XmlNode xmlNode, string attributeName) {
        foreach (XmlAttribute attribute in xmlNode.Attributes) {
            if (attribute.Name.Equals(attributeName)) {
                return attribute.Value;
            }
        }
        return String.Empty;
    }

    /// <summary>
    /// Returns the value of the first child only, which covers a plain text or CDATA child. A
    /// missing node, an empty element, or an element as the first child gives an empty string.
    /// </summary>
    private static string ParseNodeValue(XmlNode node) {
        if (node != null && node.FirstChild != null && node.FirstChild.Value != null) {
            return node.FirstChild.Value;
        }
        return string.Empty;
    }

    private static void ParseNode(XmlNode node) {
        System.Text.StringBuilder nodeContent = new System.Text.StringBuilder();
        nodeContent.Append(string.Format("name: {0} | type: {1} ", node.Name, node.NodeType));
        if (node.Attributes != null && node.Attributes.Count > 0) { //nodes can have attributes
            nodeContent.Append("| attributes: ");
            foreach (XmlAttribute attribute in node.Attributes) {
                nodeContent.Append(string.Format(" {0}={1} ", attribute.Name, attribute.Value));
            }
        }
        if (node.FirstChild != null && node.FirstChild.Value != null) {
            nodeContent.Append(string.Format("| value: {0}", node.FirstChild.Value));
        }
    }
}
