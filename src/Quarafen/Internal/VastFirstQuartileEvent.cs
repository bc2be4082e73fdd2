/*
 * VAST event of type FirstQuartile; the base constructor fetches the matching URL list from the ad
 * data and logs the dispatch.
 */
namespace Quarafen.Internal
{
    public class VastFirstQuartileEvent : VastTrackingEvent
    {
        public VastFirstQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.FirstQuartile;
            }
        }
    }
}
