/*
 * Holds one ad's description as received for a placement and maps its type string to an AdType.
 * VAST ads get a VastAdDataCollection created here, and the interstitial code reads their URL,
 * duration and click-through values from it.
 */
namespace Quarafen.Internal
{
	public class AdUnitInfo
	{
		public PlacementType placementType;
		public string adTypeString;
		public string placementId;
		public string adId;
		public string requestId;
		public string resourceUrl;
		public string clickThroughUrl;
		public bool sandbox;
		public float duration;
		public bool isVast;
		public VastAdDataCollection vastAdData;

		/// <summary>
		/// Duration defaults to -1 when no length is given, and InterstitialAdUnit.Duration passes
		/// it through for non-VAST ads.
		/// </summary>
		public AdUnitInfo(PlacementType type, string placementId, string adTypeString, string adId, string requestId, string dataSourceUrl, bool sandbox, string clickThroughUrl, float duration = -1f, bool isVast = false)
		{
			this.placementType = type;
			this.placementId = placementId;
			this.adTypeString = adTypeString;
			this.adId = adId;
			this.requestId = requestId;
			this.resourceUrl = dataSourceUrl;
			this.clickThroughUrl = clickThroughUrl;
			this.duration = duration;
			this.sandbox = sandbox;

			this.isVast = isVast;
			if (isVast)
			{
				vastAdData = new VastAdDataCollection();
			}
		}

		public AdType adType
		{
			get
			{
				// Exactly three strings are recognised; any other value, including null, logs an
				// error and yields AdType.None.
				switch(adTypeString)
				{
					case "video3d":
						return AdType.VideoSpherical;
					case "video2d":
						return AdType.VideoFlat;
					case "image3d":
						return AdType.Object3d;
					default:
						QuarafenLogger.LogError("Unexpected ad type string: " + adTypeString);
						return AdType.None;
				}
			}
		}
		
	}
}
