/*
 * Usage event named PauseSession; the elapsed time passed in goes into timeMeasured and the event
 * posts to /usage.
 */
namespace Quarafen.Internal
{
    public class PauseSessionEvent : UsageEvent
    {
        public PauseSessionEvent(float timeElapsed) : base(timeElapsed)
        {

        }

        protected override string EventType
        {
            get
            {
                return "PauseSession";
            }
        }
    }
}
