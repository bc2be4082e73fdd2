/*
 * Plays an interstitial video and then returns to the calling scene. Start takes AdManager's
 * pending play operation and clears it. It shows the call-to-action button when a click-through
 * URL exists, spawns a flat or 360 player facing the camera's horizontal direction, and starts a
 * MoviePlayer. Handlers on MoviePlayer's static events send tracking events for each playback
 * milestone. Completion, a player error or a failed start all lead to UninitializeVideo, which
 * removes the handlers, unregisters the unit, cleans up the downloaded file or streaming player
 * and loads the returning scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

namespace Quarafen.Internal
{
	public class InterstitialLauncher : MonoBehaviour
	{
		public GameObject reticle;
		public GameObject cta2dButton;
		public GameObject cta360Button;
		public GameObject player360;
		public GameObject player2d;

		AdManager.PlayOperationInfo playOperationInfo;

		void Start()
		{
			InitializeVideo();
		}

		private void InitializeVideo()
		{
			// Verify parameters
			if (AdManager.Instance == null)
			{
				QuarafenLogger.LogWarning("No video specified to play. Please make sure that the scene 'QuarafenPlayer' wasn't loaded directly or as the initial scene.");
				return;
			}
			playOperationInfo = AdManager.Instance.currentPlayOperationInfo;
			// Clearing the field means each play request is consumed by one launcher only.
			AdManager.Instance.currentPlayOperationInfo = null;

			// Initialize spawn location
			Transform cameraTransform = Camera.main.transform;
			// Dropping the vertical part keeps the player level while facing where the viewer
			// looks. For example, a camera forward of (0, -0.7, 0.7) gives (0, 0, 0.7).
			Vector3 flatForward = new Vector3(cameraTransform.forward.x, 0, cameraTransform.forward.z);

			// Handle CTA button spawning below player
			string ctaUrl = playOperationInfo.adUnit.ctaUrl;
			// The button, reticle and gaze selector are turned on only when there is a URL to
			// open.
			if (!String.IsNullOrEmpty(ctaUrl))
			{
				CtaButton buttonAccessor;

				// 2D and 360 do not share a height, so control different button spawn behaviours
				GameObject buttonObject;
				if (playOperationInfo.adUnit.info.adType == AdType.VideoFlat)
				{
					buttonObject = cta2dButton;
				}
				else if (playOperationInfo.adUnit.info.adType == AdType.VideoSpherical)
				{
					buttonObject = cta360Button;
				}
				else
				{
					// Only flat and spherical videos can be shown here; any other type goes
					// straight back to the calling scene without starting playback.
					QuarafenLogger.LogError("Unhandled ad type: " + playOperationInfo.adUnit.info.adType);
					SceneManager.LoadScene(playOperationInfo.returningScene);
					return;
				}

				buttonAccessor = buttonObject.GetComponentInChildren<CtaButton>();
				buttonAccessor.Initialize(buttonObject, playOperationInfo.adUnit);

				buttonObject.SetActive(true);
				reticle.SetActive(true);
				GetComponent<GazeSelector>().enabled = true;
			}

			// Spawn player objects
			GameObject moviePlayer;
			GameObject playerQuad;
			if (playOperationInfo.adUnit.info.adType == AdType.VideoSpherical)
			{
				// The 360 prefab is its own render surface; the flat prefab renders on its first
				// child.
				moviePlayer = playerQuad = Instantiate(player360);
			}
			else
			{
				moviePlayer = Instantiate(player2d);
				playerQuad = moviePlayer.transform.GetChild(0).gameObject;

				// Parent 2d CTA button to the video so that it mirrors player rotation
				cta2dButton.transform.SetParent(moviePlayer.transform);
			}

			// When streaming, AdManager's persistent VideoPlayer is pointed at this scene's quad
			// through a material override.
			if (AdManager.Instance.StreamMode == InternalStreamMode.Enabled)
			{
				AdManager.Instance.activeVideoPlayer.renderMode = VideoRenderMode.MaterialOverride;
				AdManager.Instance.activeVideoPlayer.targetMaterialRenderer = playerQuad.GetComponent<Renderer>();
			}

			moviePlayer.transform.rotation = Quaternion.LookRotation(flatForward);
			// Initialize the player
			MoviePlayer player = playerQuad.AddComponent<MoviePlayer>();
			// These events are static, so the subscriptions stay attached until UninitializeVideo
			// or the handlers themselves remove them.
			MoviePlayer.OnVideoStarted += HandleVideoStarted;
			MoviePlayer.OnVideoCompleted += HandleVideoCompleted;
			MoviePlayer.OnFirstQuarterCompleted += HandleFirstQuarterCompleted;
			MoviePlayer.OnSecondQuarterCompleted += HandleSecondQuarterCompleted;
			MoviePlayer.OnThirdQuarterCompleted += HandleThirdQuarterCompleted;
			MoviePlayer.OnVideoError += HandleVideoError;
			try
			{
				// Streaming and Forced modes play from the source URL; download mode plays the
				// local file saved by the ad unit.
				player.InitializeMovie(AdManager.Instance.StreamMode == InternalStreamMode.Enabled
				                       || AdManager.Instance.StreamMode == InternalStreamMode.Forced
				                       ? playOperationInfo.adUnit.SourceUrl
				                       : playOperationInfo.adUnit.fileLocation,
				                       playOperationInfo.adUnit.Duration,
				                       AdManager.Instance.StreamMode);
			}
			catch (Exception e)
			{
				// A failed start reports a VAST error when the ad is VAST and leaves the player
				// scene at once.
				QuarafenLogger.LogError(string.Format("Error initializing MoviePlayer : {0}", e.Message));
				if (playOperationInfo.adUnit.info.isVast)
				{
					RemoteConnectionManager.SubmitVastEvent(new VastErrorEvent(playOperationInfo.adUnit.info.vastAdData));
				}
				UninitializeVideo();
			}

		}

		private void HandleVideoStarted()
		{
			// Each handler removes itself first, so its milestone is reported once per
			// subscription.
			MoviePlayer.OnVideoStarted -= HandleVideoStarted;
			// Handle Apex events
			RemoteConnectionManager.SubmitRemoteEvent(new ImpressionEvent(playOperationInfo.adUnit.info));
			RemoteConnectionManager.SubmitRemoteEvent(new EnterGazeEvent(playOperationInfo.adUnit.info));

			// Handle Vast events
			if (playOperationInfo.adUnit.info.vastAdData != null)
			{
				// VAST events are sent only when VAST data exists, which AdUnitInfo creates only
				// for VAST ads.
				RemoteConnectionManager.SubmitVastEvent(new VastImpressionEvent(playOperationInfo.adUnit.info.vastAdData));
				RemoteConnectionManager.SubmitVastEvent(new VastCreativeViewEvent(playOperationInfo.adUnit.info.vastAdData));
				RemoteConnectionManager.SubmitVastEvent(new VastStartEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}

		private void HandleFirstQuarterCompleted()
		{
			MoviePlayer.OnFirstQuarterCompleted -= HandleFirstQuarterCompleted;

			// Handle Apex events
			RemoteConnectionManager.SubmitRemoteEvent(new FirstQuartileViewedEvent(playOperationInfo.adUnit.info));

			// Handle Vast events
			if (playOperationInfo.adUnit.info.vastAdData != null)
			{
				RemoteConnectionManager.SubmitVastEvent(new VastFirstQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}

		private void HandleSecondQuarterCompleted()
		{
			MoviePlayer.OnSecondQuarterCompleted -= HandleSecondQuarterCompleted;

			// Handle Apex events
			RemoteConnectionManager.SubmitRemoteEvent(new SecondQuartileViewedEvent(playOperationInfo.adUnit.info));

			// Handle Vast events
			if (playOperationInfo.adUnit.info.vastAdData != null)
			{
				RemoteConnectionManager.SubmitVastEvent(new VastMidPointEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}

		private void HandleThirdQuarterCompleted()
		{
			MoviePlayer.OnThirdQuarterCompleted -= HandleThirdQuarterCompleted;

			// Handle Apex events
			RemoteConnectionManager.SubmitRemoteEvent(new ThirdQuartileViewedEvent(playOperationInfo.adUnit.info));

			// Handle Vast events
			if (playOperationInfo.adUnit.info.vastAdData != null)
			{
				RemoteConnectionManager.SubmitVastEvent(new VastThirdQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
			}
		}

		void HandleVideoCompleted()
		{
			MoviePlayer.OnVideoCompleted -= HandleVideoCompleted;

			// Handle Apex events
			RemoteConnectionManager.SubmitRemoteEvent(new FourthQuartileViewedEvent(playOperationInfo.adUnit.info));

			// Handle Vast events
			if (playOperationInfo.adUnit.info.vastAdData != null)
			{
				// Completion counts as the fourth quartile, so the VAST fourth-quartile and
				// complete events are sent together.
				RemoteConnectionManager.SubmitVastEvent(new VastFourthQuartileEvent(playOperationInfo.adUnit.info.vastAdData));
				RemoteConnectionManager.SubmitVastEvent(new VastCompleteEvent(playOperationInfo.adUnit.info.vastAdData));
			}

			UninitializeVideo();
		}

		void HandleVideoError()
		{
			// An error sends no tracking event and goes straight to teardown.
			MoviePlayer.OnVideoError -= HandleVideoError;

			UninitializeVideo();
		}

		public void UninitializeVideo()
		{
			// Removing a handler that was already removed does nothing in C#, so all of them can
			// be cleared unconditionally.
			MoviePlayer.OnVideoStarted -= HandleVideoStarted;
			MoviePlayer.OnVideoCompleted -= HandleVideoCompleted;
			MoviePlayer.OnFirstQuarterCompleted -= HandleFirstQuarterCompleted;
			MoviePlayer.OnSecondQuarterCompleted -= HandleSecondQuarterCompleted;
			MoviePlayer.OnThirdQuarterCompleted -= HandleThirdQuarterCompleted;
			MoviePlayer.OnVideoError -= HandleVideoError;

			// Unregister ad unit
			AdManager.UnregisterInterstitialAdUnit(playOperationInfo.adUnit);

			// Clean up file on disk after use, unless it's being used in another interstitial.
			if (AdManager.Instance.StreamMode == InternalStreamMode.Disabled)
			{
				// Another still-registered unit with the same fileLocation keeps the file; the
				// check excludes this unit because it was unregistered just above.
				InterstitialAdUnit otherAdUnitOnSameFile = AdManager.Instance.activeInterstitialAdUnits.FirstOrDefault(aui => aui.fileLocation == playOperationInfo.adUnit.fileLocation);
				if (otherAdUnitOnSameFile == null)
				{
					// The stored file is identified by the MD5 hash of the source URL, not by
					// fileLocation.
					FileManager.DeleteAdFromDisk(QuarafenUtils.GetMd5Hash(playOperationInfo.adUnit.SourceUrl));
					QuarafenLogger.LogDebug("Deleted file at location: " + playOperationInfo.adUnit.fileLocation);
				}
				else
				{
					QuarafenLogger.LogDebug("Preserved file at location: " + playOperationInfo.adUnit.fileLocation);
				}
			}
			else if (AdManager.Instance.StreamMode == InternalStreamMode.Enabled)
			{
				// In streaming mode the persistent player is disposed instead; Forced mode has
				// nothing to clean up.
				AdManager.DisposeVideoPlayer();
			}
			
			SceneManager.LoadScene(playOperationInfo.returningScene);
		}
	}
}
