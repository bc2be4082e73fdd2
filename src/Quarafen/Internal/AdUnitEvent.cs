/*
 * Base for events about one ad unit: the constructor copies the unit's ids, ad type, sandbox and
 * VAST flags from AdUnitInfo into public fields that end up in the event's JSON.
 */
namespace Quarafen.Internal
{
    public abstract class AdUnitEvent : RemoteEventData
    {
        public string placementId;
        public string adType;
        public string adId;
        public string requestId;
        public bool sandbox;
        public bool vast;

        public AdUnitEvent(AdUnitInfo data)
        {
            placementId = data.placementId;
            adType = data.adTypeString;
            adId = data.adId;
            requestId = data.requestId;
            sandbox = data.sandbox;
            vast = data.isVast;
        }
    }
}
