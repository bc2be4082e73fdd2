/*
 * VAST event of type SecondQuartile; the base constructor fetches the matching URL list from the
 * ad data and logs the dispatch.
 */
namespace Quarafen.Internal
{
    public class VastSecondQuartileEvent : VastTrackingEvent
    {
        public VastSecondQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.SecondQuartile;
            }
        }
    }
}
