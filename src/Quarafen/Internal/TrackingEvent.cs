/*
 * Grouping base for ad unit tracking events; each subclass supplies its own destinationUrlSuffix.
 */
namespace Quarafen.Internal
{
    public abstract class TrackingEvent : AdUnitEvent
    {
        protected TrackingEvent(AdUnitInfo data) : base(data)
        {

        }
    }
}
