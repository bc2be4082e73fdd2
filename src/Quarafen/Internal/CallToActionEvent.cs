/*
 * Tracking event named CallToAction and posted to /cta, whereas the impression and quartile
 * tracking events all post to /impression.
 */
namespace Quarafen.Internal
{
    public class CallToActionEvent : TrackingEvent
    {
        public CallToActionEvent(AdUnitInfo data) : base(data)
        {

        }

        public override string destinationUrlSuffix
        {
            get
            {
                return "/cta";
            }
        }

        protected override string EventType
        {
            get
            {
                return "CallToAction";
            }
        }
    }
}
