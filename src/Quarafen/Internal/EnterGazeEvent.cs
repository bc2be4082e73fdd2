/*
 * Analytics event with serialized type StartGaze, posted to /analytics with the ad unit's fields.
 */
namespace Quarafen.Internal
{
    public class EnterGazeEvent : AnalyticsEvent
    {
        public EnterGazeEvent(AdUnitInfo data) : base(data)
        {

        }

        protected override string EventType
        {
            get
            {
                return "StartGaze";
            }
        }
    }
}
