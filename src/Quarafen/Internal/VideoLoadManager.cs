/*
 * Wraps a BackgroundLoad and turns its callbacks into events raised from Update. The completion
 * and error handlers only record results in fields, and Update reports progress while a load runs.
 * Update hands out completed file locations one per frame in arrival order and raises a pending
 * error once. LoadFromUrl starts each load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quarafen.Internal {
	public class VideoLoadManager : DependentSingleton<VideoLoadManager> {
		public event VideoLoadProgressHandler OnVideoLoadProgress;
		public event VideoLoadCompleteHandler OnVideoLoadComplete;
		public event GenericHandler OnVideoLoadError;

		private BackgroundLoad _loader;
		private bool loadInProgress;
		private bool _pendingVideoLoadError;
		private List<string> _pendingVideoLoadCompleteEvents = new List<string>();

		void Awake() {
			_loader = new BackgroundLoad();
		}

		void Update() {
			if (loadInProgress) {
				// Progress is reported only strictly between 0 and 1, so the start and finished
				// states raise no progress event.
				if (_loader.loadProgress > 0.0f && _loader.loadProgress < 1.0f) {
					if (OnVideoLoadProgress != null) {
						OnVideoLoadProgress(_loader.bytesReceived, _loader.totalBytesToReceive);
					}
				}
			}

			if (_pendingVideoLoadCompleteEvents.Count > 0) {
				if (OnVideoLoadComplete != null) {
					OnVideoLoadComplete(_pendingVideoLoadCompleteEvents[0]);
				}
				// The entry is removed even when nobody is subscribed, so unheard completions are
				// dropped.
				_pendingVideoLoadCompleteEvents.RemoveAt(0);
			}

			if (_pendingVideoLoadError) {
				if (OnVideoLoadError != null) {
					OnVideoLoadError();
				}
				_pendingVideoLoadError = false;
			}
		}

		public void LoadFromUrl(string videoUrl) {
			loadInProgress = true;
			// A new load sets loadInProgress again, and the flag stays set until one of the
			// handlers clears it.
			_loader.StartLoad(videoUrl, HandleLoadComplete, HandleLoadError);
		}

		private void HandleLoadComplete(string fileLocation) {
			loadInProgress = false;
			_loader.Stop();
			_pendingVideoLoadCompleteEvents.Add(fileLocation);
		}

		private void HandleLoadError() {
			loadInProgress = false;
			_pendingVideoLoadError = true;
		}
	}
}
