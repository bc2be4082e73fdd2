/*
 * Base for session usage events: all of them post to /usage and carry the time they are given as
 * timeMeasured.
 */
namespace Quarafen.Internal
{
    public abstract class UsageEvent : RemoteEventData
    {
        public float timeMeasured;

        public UsageEvent(float timeElapsed)
        {
            timeMeasured = timeElapsed;
        }

        public override string destinationUrlSuffix
        {
            get
            {
                return "/usage";
            }
        }
    }
}
