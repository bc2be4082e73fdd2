/*
 * Usage event named ResumeSession; the elapsed time passed in goes into timeMeasured and the event
 * posts to /usage.
 */
namespace Quarafen.Internal
{
    public class ResumeSessionEvent : UsageEvent
    {
        public ResumeSessionEvent(float timeElapsed) : base(timeElapsed)
        {

        }

        protected override string EventType
        {
            get
            {
                return "ResumeSession";
            }
        }
    }
}
