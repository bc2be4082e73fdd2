/*
 * Groups the data shapes used with the remote service: a serializable config, the request header
 * key strings, a placement description and a minimal remote response.
 */
using System;

namespace Quarafen.Internal
{
    public static class QuarafenJson
    {
        /// <summary>
        /// Public fields on a Serializable struct suit Unity's field-based serializers, and
        /// requestTimeoutMs is a float holding milliseconds.
        /// </summary>
        [Serializable]
        public struct Config
        {
            public bool active;
            public string trackingServer;
            public string adServer;
            public float requestTimeoutMs;
            public float gazeMinSize;
            public float gazeMinDotProduct;
        }

        /// <summary>
        /// Holds only constants and carries no instance data.
        /// </summary>
        public struct HeaderKeys
        {
            public const string ACCEPT = "Accept";
            public const string API_KEY = "apikey";
            public const string APP_KEY = "appkey";
            public const string CONTENT_TYPE = "Content-type";
            public const string DEVICE_ID = "device-id";
            public const string HMD = "hmd";
            public const string PLATFORM = "platform";
            public const string PLUGIN_VERSION = "plugin-version";
            public const string SESSION_ID = "session-id";
            public const string ADVERTISING_ID = "advertising-id";
        }

        [Serializable]
        public struct Placement
        {
            /// <summary>
            /// These constants are not serialized, and they match the PlacementType member names in
            /// lower case, for example Object3d becomes "object3d".
            /// </summary>
            public const string OBJECT_3D = "object3d";
            public const string INTERSTITIAL = "interstitial";
            public string id;
            public string message;
            public string requestId;
            public string type;
            public string url;
            public string adType;
            public string adId;
            public string object3d;
            public string interstitial;
            public bool sandbox;
            public bool vast;
            public string clickthroughUrl;
            /// <summary>
            /// The duration is kept as a string, so any numeric use has to parse it first.
            /// </summary>
            public string duration;
            
        }
        
        [Serializable]
        public struct RemoteResponse
        {
            public string message;
            public string id;
        }
    }
}
