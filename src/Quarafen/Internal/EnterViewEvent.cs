/*
 * Analytics event with serialized type EnterView, posted to /analytics with the ad unit's fields.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public class EnterViewEvent : AnalyticsEvent
    {
        public EnterViewEvent(AdUnitInfo data) : base(data)
        {
        }

        protected override string EventType
        {
            get
            {
                return "EnterView";
            }
        }
    }
}
