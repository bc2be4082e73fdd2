/*
 * Analytics event named EndGaze carrying timeMeasured; the constructor always replaces the -1
 * initializer with the time it is given.
 */
namespace Quarafen.Internal
{
    public class LeaveGazeEvent : AnalyticsEvent
    {
        public float timeMeasured = -1;

        public LeaveGazeEvent(AdUnitInfo data, float timeInView) : base(data)
        {
            timeMeasured = timeInView;
        }

        protected override string EventType
        {
            get
            {
                return "EndGaze";
            }
        }
    }
}
