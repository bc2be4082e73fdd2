/*
 * VAST event of type ClickTracking; the base constructor fetches the matching URL list from the ad
 * data and logs the dispatch.
 */
namespace Quarafen.Internal
{
    public class VastClickTrackingEvent : VastTrackingEvent
    {
        public VastClickTrackingEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.ClickTracking;
            }
        }
    }
}
