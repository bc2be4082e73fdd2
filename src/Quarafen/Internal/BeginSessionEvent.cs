/*
 * Usage event named BeginSession; the elapsed time passed in goes into timeMeasured and the event
 * posts to /usage.
 */
namespace Quarafen.Internal
{
    public class BeginSessionEvent : UsageEvent
    {
        public BeginSessionEvent(float timeElapsed) : base(timeElapsed)
        {
        }

        protected override string EventType
        {
            get
            {
                return "BeginSession";
            }
        }
    }
}
