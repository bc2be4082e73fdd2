/*
 * Tracking event named DisplayFirstQuartile; it shares /impression with ImpressionEvent and the
 * other quartile events, so only eventType tells them apart in the posted JSON.
 */
namespace Quarafen.Internal
{
    public class FirstQuartileViewedEvent : TrackingEvent
    {
        public FirstQuartileViewedEvent(AdUnitInfo data) : base(data)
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
                return "DisplayFirstQuartile";
            }
        }
    }
}
