/*
 * Request event posted to /request with download progress and acquisition time; the one-argument
 * constructor leaves all three at zero.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public class RequestEvent : PlacementEvent
    {
        public long bytesDownloaded;
        public long bytesTotal;
        public float adUnitAcquisitionTime;

        public RequestEvent(PlacementAccessor placement) : base(placement)
        {

        }

        public RequestEvent(PlacementAccessor placement, InterstitialAdUnit adUnit) : base(placement)
        {
            if (adUnit != null)
            {
                bytesDownloaded = adUnit.BytesDownloaded;
                bytesTotal = adUnit.BytesTotal;
                // An AcquisitionEndTime of -1 counts as unfinished and is replaced by the current
                // unscaled time: start 2.0, end -1 and now 5.5 give 3.5.
                adUnitAcquisitionTime = (adUnit.AcquisitionEndTime != -1 ? adUnit.AcquisitionEndTime : Time.unscaledTime) - adUnit.AcquisitionStartTime;
            }
            else
            {
                // Without an ad unit, total bytes and time are -1 while downloaded is 0.
                bytesDownloaded = 0;
                bytesTotal = -1;
                adUnitAcquisitionTime = -1;
            }
        }

        public override string destinationUrlSuffix
        {
            get
            {
                return "/request";
            }
        }

        protected override string EventType
        {
            get
            {
                return "Request";
            }
        }
    }
}
