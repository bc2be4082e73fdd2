/*
 * VAST event of type Complete; the base constructor takes its tracking URLs from the ad data under
 * that type.
 */
namespace Quarafen.Internal
{
    public class VastCompleteEvent : VastTrackingEvent
    {
        public VastCompleteEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.Complete;
            }
        }
    }
}
