/*
 * Fetches the video for an interstitial placement and hands the finished unit to its placement.
 * Once LoadData accepts interstitial info and moves to AcquiringAsset, AcquireAsset branches on
 * AdManager's stream mode. It downloads the file through VideoLoadManager events, prepares a
 * shared streaming player, or in Forced mode attaches the unit to the placement at once. The
 * source URL, duration and call-to-action values come from VAST data for VAST ads and from the
 * plain info fields otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal
{
	[Serializable]
	public class InterstitialAdUnit : AdUnit
	{
		/// <summary>
		/// Local path of the downloaded video; only HandleLoadComplete sets it, so it stays null in
		/// the streaming modes.
		/// </summary>
		string _fileLocation;

		public string fileLocation { get { return _fileLocation; } }
		
		string _sourceUrl;
		public string SourceUrl
		{
			get
			{
				// The value is cached after the first lookup made with info present; while info is
				// null nothing is cached, so a later call tries again.
				if (_sourceUrl == null)
				{
					if (info == null)
					{
						QuarafenLogger.LogError("Invalid operation: source URL queried before ad unit info was acquired.");
						_sourceUrl = null;
					}
					else
					{
						_sourceUrl = info.isVast ? info.vastAdData.sourceUrl : info.resourceUrl;
					}
				}
				return _sourceUrl;
			}
		}

		public float Duration
		{
			get
			{
				if (info == null)
				{
					QuarafenLogger.LogException("Invalid operation: get Duration. AdUnitInfo has not yet been assigned.");
					return -1f;
				}
				else
				{
					if (!info.isVast)
					{
						return info.duration;
					}
					else
					{
						if (info.vastAdData == null)
						{
							QuarafenLogger.LogException("Invalid operation: get Duration. Ad unit is VAST, but not VAST ad data was found.");
							return -1f;
						}
						else
						{
							return info.vastAdData.duration;
						}
					}
				}
			}
		}
		
		string _ctaUrl;
		public string ctaUrl
		{
			get
			{
				if (_ctaUrl == null)
				{
					_ctaUrl = info.isVast ? info.vastAdData.inline.clickThroughUri : info.clickThroughUrl;
				}
				return _ctaUrl;
			}
		}

		string _ctaTitle;
		public string ctaTitle
		{
			get
			{
				if (_ctaTitle == null)
				{
					// Non-VAST ads have no title of their own, so a fixed label is used.
					_ctaTitle = info.isVast ? info.vastAdData.inline.adTitle : "Learn More";
				}
				return _ctaTitle;
			}
		}

		string _ctaDescription;
		public string ctaDescription
		{
			get
			{
				if (_ctaDescription == null)
				{
					_ctaDescription = "Tap to visit sponsored content";
				}
				return _ctaDescription;
			}
		}

		/// <summary>
		/// Unscaled seconds, -1 until set. Forced mode never reaches Ready through SetState, so the
		/// end time stays -1 there.
		/// </summary>
		private float _acquisitionStartTime = -1;
		public float AcquisitionStartTime { get { return _acquisitionStartTime; } }

		private float _acquisitionEndTime = -1;
		public float AcquisitionEndTime { get { return _acquisitionEndTime; } }

		private long _bytesDownloaded = 0;
		public long BytesDownloaded { get { return _bytesDownloaded; } }

		private long _bytesTotal = -1;
		public long BytesTotal { get { return _bytesTotal; } }

		public InterstitialAdUnit(PlacementAccessor placement)
		{
			Placement = placement;
			// The unit is registered with AdManager before Initialize submits its data request;
			// the launcher's UninitializeVideo unregisters it.
			AdManager.RegisterInterstitialAdUnit(this);
			Initialize();
		}
		
		public override void LoadData(AdUnitInfo data)
		{
			// Rejected data leaves the unit in AcquiringData with no info.
			if(data == null || data.placementType != PlacementType.Interstitial)
			{
				QuarafenLogger.LogWarning("Invalid configuration for placement (ID: " + PlacementId + "). Check the placement ID to ensure it matches a Interstitial ID and try again.");
				return;
			}
			
			info = data;
			
			SetState(AdUnitState.AcquiringAsset);
		}

		protected override void AcquireAsset()
		{
			_acquisitionStartTime = Time.unscaledTime;

			switch (AdManager.Instance.StreamMode)
			{
				// In download mode the handlers are attached before the load starts, so that any
				// event it raises reaches this unit.
				case InternalStreamMode.Disabled:
					// 1. Download
					VideoLoadManager.Instance.OnVideoLoadProgress += HandleLoadProgress;
					VideoLoadManager.Instance.OnVideoLoadComplete += HandleLoadComplete;
					VideoLoadManager.Instance.OnVideoLoadError += HandleLoadError;
					VideoLoadManager.Instance.LoadFromUrl(SourceUrl);
					break;
				case InternalStreamMode.Enabled:
					// 1.5 Prepare movie player
					AdManager.CreatePersistentVideoPlayer(this, SourceUrl);
					break;
				case InternalStreamMode.Forced:
					// DEBUG: not really downloading anything
					((Interface.InterstitialPlacement)Placement.hierarchyPlacement).loadedAdUnit = this;
					// The unit is reported ready without SetState, so HandleReady does not run and
					// the unit's state stays AcquiringAsset.
					Placement.HandleAdUnitReady(this);

					break;
				default:
					QuarafenLogger.LogException("Unexpected stream mode: " + AdManager.Instance.StreamMode);
					break;
			}
			// 2. Load
			// 3. Playback (see: MoviePlayer.cs)
		}

		public void HandleLoadProgress(long bytesLoaded, long bytesTotal)
		{
			QuarafenLogger.LogDeveloper(string.Format("Interstitial download progress: {0}/{1}", bytesLoaded, bytesTotal));
			_bytesDownloaded = bytesLoaded;
			_bytesTotal = bytesTotal;
		}

		public void HandleLoadComplete(string fileLocation)
		{
			// Downloaded bytes are set to the last reported total, which is still -1 if no
			// progress event arrived.
			_bytesDownloaded = BytesTotal;
			QuarafenLogger.LogInfo("Video load complete. File location: " + fileLocation);
			VideoLoadManager.Instance.OnVideoLoadProgress -= HandleLoadProgress;
			VideoLoadManager.Instance.OnVideoLoadComplete -= HandleLoadComplete;
			VideoLoadManager.Instance.OnVideoLoadError -= HandleLoadError;
			_fileLocation = fileLocation;
			SetState(AdUnitState.Ready);
		}
		
		public void HandleLoadError()
		{
			VideoLoadManager.Instance.OnVideoLoadProgress -= HandleLoadProgress;
			VideoLoadManager.Instance.OnVideoLoadComplete -= HandleLoadComplete;
			VideoLoadManager.Instance.OnVideoLoadError -= HandleLoadError;
			SetState(AdUnitState.Error);
		}

		protected override void HandleReady()
		{
			_acquisitionEndTime = Time.unscaledTime;

			// If the placement hasn't already received ad content, transfer this unit from queue.
			Quarafen.Interface.InterstitialPlacement hierarchyPlacement = (Quarafen.Interface.InterstitialPlacement) Placement.hierarchyPlacement;
			// If the placement already holds a unit, this one is left where it is, still Ready.
			if (hierarchyPlacement.loadedAdUnit == null)
			{
				AdManager.TransferAdUnitFromQueueToPlacement(Placement, hierarchyPlacement, this);
			}
		}
	}
}
