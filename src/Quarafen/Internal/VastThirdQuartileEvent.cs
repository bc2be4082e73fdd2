/*
 * VAST event of type ThirdQuartile; the base constructor fetches the matching URL list from the ad
 * data and logs the dispatch.
 */
namespace Quarafen.Internal
{
    public class VastThirdQuartileEvent : VastTrackingEvent
    {
        public VastThirdQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.ThirdQuartile;
            }
        }
    }
}
