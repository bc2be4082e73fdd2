/*
 * Tracking event named DisplaySecondQuartile; it shares /impression with ImpressionEvent and the
 * other quartile events, so only eventType tells them apart in the posted JSON.
 */
namespace Quarafen.Internal
{
    public class SecondQuartileViewedEvent : TrackingEvent
    {
        public SecondQuartileViewedEvent(AdUnitInfo data) : base(data)
        {

        }

        public override string destinationUrlSuffix
        {
            get
            {
                return "/impression";
            }
        }

        protected override string EventType
        {
            get
            {
                return "DisplaySecondQuartile";
            }
        }
    }
}
