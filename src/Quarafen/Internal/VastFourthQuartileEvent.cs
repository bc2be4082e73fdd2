/*
 * VAST event of type FourthQuartile; the base constructor fetches the matching URL list from the
 * ad data and logs the dispatch.
 */
namespace Quarafen.Internal
{
    public class VastFourthQuartileEvent : VastTrackingEvent
    {
        public VastFourthQuartileEvent(VastAdDataCollection vastAdData) : base(vastAdData)
        {

        }

        public override VastEventType trackingEventType
        {
            get
            {
                return VastEventType.FourthQuartile;
            }
        }
    }
}
