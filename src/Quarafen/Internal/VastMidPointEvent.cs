/*
 * VAST event of type Midpoint; the base constructor takes its tracking URLs from the ad data under
 * that type.
 */
namespace Quarafen.Internal
{
    public class VastMidPointEvent : VastTrackingEvent
    {
        public VastMidPointEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.Midpoint;
            }
        }
    }
}
