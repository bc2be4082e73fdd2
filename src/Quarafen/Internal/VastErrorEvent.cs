/*
 * VAST event of type Error; the base constructor takes its tracking URLs from the ad data under
 * that type.
 */
namespace Quarafen.Internal
{
    public class VastErrorEvent : VastTrackingEvent
    {
        public VastErrorEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {
        }
        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.Error;
            }
        }
    }
}
