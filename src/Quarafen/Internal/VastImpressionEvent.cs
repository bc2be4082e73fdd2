/*
 * VAST event of type Impression; the base constructor takes its tracking URLs from the ad data
 * under that type.
 */
namespace Quarafen.Internal
{
    public class VastImpressionEvent : VastTrackingEvent
    {
        public VastImpressionEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.Impression;
            }
        }
    }
}
