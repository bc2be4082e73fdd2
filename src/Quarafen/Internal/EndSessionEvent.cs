/*
 * Usage event named EndSession; the elapsed time passed in goes into timeMeasured and the event
 * posts to /usage.
 */
namespace Quarafen.Internal
{
    public class EndSessionEvent : UsageEvent
    {
        public EndSessionEvent(float timeElapsed) : base(timeElapsed)
        {

        }

        protected override string EventType
        {
            get
            {
                return "EndSession";
            }
        }
    }
}
