/*
 * VAST event of type Start; the base constructor takes its tracking URLs from the ad data under
 * that type.
 */
namespace Quarafen.Internal
{
    public class VastStartEvent : VastTrackingEvent
    {
        public VastStartEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {
            
        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.Start;
            }
        }
    }
}
