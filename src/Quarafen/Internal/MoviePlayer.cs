/*
 * Plays one video on the attached renderer and reports progress through static events.
 * InitializeMovie starts a coroutine that takes the shared streaming VideoPlayer or adds a new
 * one, sets its source by stream mode, and waits until the player is prepared or reports an error.
 * Once prepared, quarter boundaries are computed from the frame count, playback starts with a
 * fade-in and OnVideoStarted is raised. Update then raises a quarter event at each boundary and
 * stops on the last one, or once the expected duration plus a grace period has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

namespace Quarafen.Internal
{
	public class MoviePlayer : MonoBehaviour
	{
		const float FADE_TIME = 3f;
		/// <summary>
		/// Extra seconds allowed past the expected duration before Update stops playback.
		/// </summary>
		const float GRACE_PERIOD = 1f;

		public static event GenericHandler OnVideoStarted;
		public static event GenericHandler OnFirstQuarterCompleted;
		public static event GenericHandler OnSecondQuarterCompleted;
		public static event GenericHandler OnThirdQuarterCompleted;
		public static event GenericHandler OnVideoCompleted;
		public static event GenericHandler OnVideoError;

		string mediaFullPath = string.Empty;
		float duration;
		
		/// <summary>
		/// Frame numbers at which quarters 1 to 4 are complete; filled in FinishInitialization and
		/// indexed by quartersCompleted.
		/// </summary>
		long[] quarterFrames;
		
		protected Renderer mediaRenderer;
		VideoPlayer videoPlayer;

		int _quartersCompleted;
		int quartersCompleted
		{
			get { return _quartersCompleted; }
			// Setting the count raises the matching quarter event; reaching 4 stops the video,
			// which raises OnVideoCompleted.
			set
			{
				if (value < 1 || value > 4)
					QuarafenLogger.LogException("Invalid number of quarters displayed: " + value);

				_quartersCompleted = value;
				switch (quartersCompleted)
				{
					case 1:
						if (OnFirstQuarterCompleted != null) OnFirstQuarterCompleted();
						break;
					case 2:
						if (OnSecondQuarterCompleted != null) OnSecondQuarterCompleted();
						break;
					case 3:
						if (OnThirdQuarterCompleted != null) OnThirdQuarterCompleted();
						break;
					case 4:
					StopVideo();
						break;
				}
			}
		}

		float elapsedFadeTime;
		float elapsedDuration;
		
		bool errorDetected;
		bool hasInitialized;
		
		void Awake()
		{
			mediaRenderer = GetComponent<Renderer>();
		}
		
		public void HandleError()
		{
			// The flag ends the preparation wait and keeps FinishInitialization from running.
			errorDetected = true;
			if (OnVideoError != null) OnVideoError();
			else QuarafenLogger.LogException("Unable to resolve video completion. Please ensure that the specified returning scene is valid.");
		}

		public void InitializeMovie(string fileLocation, float duration, InternalStreamMode streamMode)
		{
			this.duration = duration;
			StartCoroutine(StartInitialization(fileLocation, streamMode));
		}

		IEnumerator StartInitialization(string fileLocation, InternalStreamMode streamMode)
		{
			QuarafenLogger.LogDebug("Movie player attempting to initialize movie at location: " + fileLocation);
			mediaFullPath = fileLocation;

			if (streamMode == InternalStreamMode.Enabled)
			{
				videoPlayer = AdManager.Instance.activeVideoPlayer;
			}
			else
			{
				videoPlayer = gameObject.AddComponent<VideoPlayer>();
			}

			videoPlayer.errorReceived += delegate(VideoPlayer source, string message) {
				QuarafenLogger.LogException("Error playing video ad unit. Returning to content.");
				HandleError();
				return;
			};

			switch (streamMode)
			{
				case InternalStreamMode.Disabled:
					videoPlayer.source = VideoSource.Url;
					videoPlayer.url = "file:///" + mediaFullPath;
					break;
				case InternalStreamMode.Enabled:
					break;
				case InternalStreamMode.Forced:
					videoPlayer.source = VideoSource.Url;
					videoPlayer.url = mediaFullPath;
					break;
				default:
					QuarafenLogger.LogException("Unexpected stream mode: " + streamMode);
					break;
			}

			videoPlayer.Prepare();
			yield return null;
			while (!videoPlayer.isPrepared && !errorDetected)
				yield return null;

			if (!errorDetected)
			{
				FinishInitialization();
			}
		}
		
		void FinishInitialization()
		{
			// Boundaries use integer division. For example, 301 frames give 75, 150, 225, and 300
			// for the last frame.
			long fractionalFrameCount = (long)videoPlayer.frameCount / 4;
			quarterFrames = new[] {
				fractionalFrameCount,
				fractionalFrameCount * 2,
				fractionalFrameCount * 3,
				(long) videoPlayer.frameCount - 1
			};
			
			videoPlayer.Play();
			StartCoroutine(FadeMovieTextureIn());
			
			if (OnVideoStarted != null) OnVideoStarted();
			
			hasInitialized = true;
		}

		void Update()
		{
			if (!hasInitialized) return;

			elapsedDuration += Time.deltaTime;
		
			// At most one quarter is counted per frame, and the duration limit is checked only on
			// frames where no boundary was reached.
			if (videoPlayer.isPlaying && videoPlayer.frame >= quarterFrames[quartersCompleted]) {
				quartersCompleted++;
			}
			
			//Check if the elapsed duration has exceeded the clip length
			else if(elapsedDuration > duration + GRACE_PERIOD) {
				StopVideo();
			}
		}
		
		public void StopVideo() {
			hasInitialized = false;
			// sharedMaterial is changed, so every renderer using that material turns black, not
			// only this one.
			mediaRenderer.sharedMaterial.color = Color.black;
			videoPlayer.Stop();
			
			if (OnVideoCompleted != null) OnVideoCompleted();
			else QuarafenLogger.LogError("Unable to resolve video completion. Please ensure that the specified returning scene is valid.");
		}
		
		protected IEnumerator FadeMovieTextureIn()
		{
			// The tint moves from black to white over FADE_TIME seconds; for example, 1.5 seconds
			// in gives mid grey.
			while (elapsedFadeTime < FADE_TIME)
			{
				elapsedFadeTime += Time.deltaTime;
				mediaRenderer.sharedMaterial.color = Color.Lerp(Color.black, Color.white, elapsedFadeTime / FADE_TIME);
				yield return null;
			}
		}
	}
}
