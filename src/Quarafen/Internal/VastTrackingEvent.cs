/*
 * Base for VAST tracking events. Its constructor reads the subclass's trackingEventType before
 * that subclass's constructor body runs, which works because each override returns a constant,
 * then keeps the matching list from trackingUrlsByType and logs a dispatch message.
 */
using System.Collections.Generic;

namespace Quarafen.Internal
{
    public abstract class VastTrackingEvent : IVastEvent
    {
        private List<string> _trackingUrls;
        public abstract VastEventType trackingEventType { get; }

        public VastTrackingEvent(VastAdDataCollection vastAdData)
        {
            _trackingUrls = vastAdData.trackingUrlsByType[trackingEventType];
            QuarafenLogger.LogDeveloper(string.Format("Dispatching VAST Event {0}", trackingEventType));
        }

        public List<string> trackingUrls
        {
            get
            {
                return _trackingUrls;
            }
        }
    }
}
