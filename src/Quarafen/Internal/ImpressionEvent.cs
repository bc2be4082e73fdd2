/*
 * Tracking event named Impression and posted to /impression, the same suffix all four quartile
 * events use, so eventType is what distinguishes them.
 */
namespace Quarafen.Internal
{
    public class ImpressionEvent : TrackingEvent
    {
        public ImpressionEvent(AdUnitInfo info) : base(info)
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
                return "Impression";
            }
        }
    }
}
