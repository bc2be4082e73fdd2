/*
 * Root of remote events: subclasses give a URL suffix and a type name, and Json stores the name in
 * eventType right before JsonUtility serializes the public fields.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public abstract class RemoteEventData
    {
        public string eventType;
        public abstract string destinationUrlSuffix { get; }
        protected abstract string EventType { get; }
        protected RemoteEventData() { }

        public string Json
        {
            get
            {
                eventType = EventType;
                return JsonUtility.ToJson(this);
            }
        }
    }
}
