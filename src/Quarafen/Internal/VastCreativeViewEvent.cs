/*
 * VAST event of type CreativeView; the base constructor takes its tracking URLs from the ad data
 * under that type.
 */
namespace Quarafen.Internal
{
    public class VastCreativeViewEvent : VastTrackingEvent
    {
        public VastCreativeViewEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.CreativeView;
            }
        }
    }
}
