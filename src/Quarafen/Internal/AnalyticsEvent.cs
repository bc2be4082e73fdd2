/*
 * Base for ad unit analytics events, all posted to /analytics; subclasses supply the event type
 * name.
 */
namespace Quarafen.Internal
{
    public abstract class AnalyticsEvent : AdUnitEvent
    {
        protected AnalyticsEvent(AdUnitInfo data) : base(data)
        {

        }

        public override string destinationUrlSuffix
        {
            get
            {
                return "/analytics";
            }
        }
    }
}
