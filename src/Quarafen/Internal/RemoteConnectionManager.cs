/*
 * Runs the ad platform's network traffic as a singleton whose coroutines carry every request.
 * Start reads the settings file, or uses sample credentials, and raises AppDataLoaded. Initialize
 * builds the shared header sets. The configuration response sets server addresses and tuning
 * values, then moves AdManager to Validated, and ad unit requests made before that are queued
 * until ResolvePendingPlacementValidationRequests. VAST ad units go through a chain of wrapper
 * requests until an inline ad is found. Prefab bundles load one at a time and are cached by URL
 * hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using static Quarafen.Internal.QuarafenJson;

namespace Quarafen.Internal {
	public class RemoteConnectionManager : DependentSingleton<RemoteConnectionManager> {

		/// <summary>
		/// gazeMinSize, gazeMinDotProduct and requestTimeout hold defaults until
		/// ProcessConfigurationData replaces them with server values.
		/// </summary>
		public static float gazeMinSize = 75f;
		public static float gazeMinDotProduct = 0.9f;
		/// <summary>
		/// Seconds. The configuration gives milliseconds, so a value of 5000 becomes 5 s.
		/// </summary>
		public static float requestTimeout = 10f;
		/// <summary>
		/// Works as a lock for bundle loading. It is non-null while a load runs,
		/// StartPrefabAcquisition waits on it, and each exit path of LoadFromCacheOrDownload and
		/// TerminateAllConnections sets it back to null.
		/// </summary>
		public static IEnumerator loadFromCacheCoroutine = null;
		/// <summary>
		/// Keyed by the MD5 hash of the bundle URL. An entry can hold null when a bundle gave no
		/// GameObject, and a later request for that URL then gets null without downloading again.
		/// </summary>
		public static Dictionary<string, GameObject> cachedAssets = new Dictionary<string, GameObject>();

		private static string _advertisingId;
		private static string adServer;
		private static string trackingServer;
		/// <summary>
		/// A new GUID on each Initialize, sent with every request that uses the generic headers.
		/// </summary>
		private static string _sessionId;

		/// <summary>
		/// A handler must be subscribed before Start runs. DispatchAppDataLoaded treats a missing
		/// subscriber as a fatal error.
		/// </summary>
		public event InitializationHandler AppDataLoaded;

		/**
		 * Preconfigation flow
		 */

		private List<AdUnit> preconfigurationPlacementValidationRequests = new List<AdUnit>();

		protected void Start() {
			// The sample scene skips the settings file and uses placeholder credentials, Developer
			// verbosity and disabled streaming.
			if (SceneManager.GetActiveScene().name.Equals("QuarafenSampleScene")) {
				QuarafenLogger.logVerbosity = Verbosity.Developer;
				DispatchAppDataLoaded("EXAMPLE_API_KEY", "EXAMPLE_APP_ID", InternalStreamMode.Disabled);
			} else {
				StartCoroutine(TryLoadUserConfiguration());
			}
		}

		public IEnumerator TryLoadUserConfiguration() {
			string filePath = Application.streamingAssetsPath + "/Quarafen/QuarafenSettings.json";
			WWW www = new WWW(filePath);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				// Attempt to load up settings from configuration
				UserConfiguration config = JsonUtility.FromJson<UserConfiguration>(www.text);
				// Only null is rejected here, so empty credential strings still reach
				// DispatchAppDataLoaded.
				if (config.apiKey != null && config.appId != null) {
					// Enum.Parse throws when the stored verbosity or streamMode text names no
					// member, which ends this coroutine without a dispatch.
					QuarafenLogger.logVerbosity = (Verbosity) Enum.Parse(typeof(Verbosity), config.verbosity);
					InternalStreamMode streamMode = (InternalStreamMode) Enum.Parse(typeof(InternalStreamMode), config.streamMode);
					DispatchAppDataLoaded(config.apiKey, config.appId, streamMode);
				} else {
					QuarafenLogger.LogException("There was a problem loading values from QuarafenSettings.json file. Check API Key and App ID values in the Ad Manager Window.");
					AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
				}
				yield return null;
			} else {
				QuarafenLogger.LogError("Unable to find Quarafen settings file. Most likely the app has not been configured in the Quarafen Manager. Please save your app credentials in Quarafen -> Quarafen Manager.");
				AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
			}
		}

		private void DispatchAppDataLoaded(string apiKey, string appId, InternalStreamMode streamMode) {
			if (AppDataLoaded != null) {
				AppDataLoaded(apiKey, appId, streamMode);
			} else {
				QuarafenLogger.LogException("The required call to AdManager.Instance.Initialize() is missing.  Please add this invocation to your code.");
				AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
			}
		}

		/**
		 * Non-static manager components
		 */

		private static Dictionary<string, string> _configHeaders = null;
		private static Dictionary<string, string> _genericHeaders = null;

		/// <summary>
		/// The session id is set before InitializeHeaders because that method copies _sessionId and
		/// _advertisingId into the generic headers. Calling Initialize again starts a new session
		/// and rebuilds both header sets.
		/// </summary>
		public static void Initialize(string advertisingId) {
			_sessionId = Guid.NewGuid().ToString();
			_advertisingId = advertisingId;
			InitializeHeaders();
		}

		public static void SubmitConfigurationDataRequest(string configBaseUrl, string apiKey, string appId) {
			// Builds the URL configBaseUrl + "/" + apiKey + "/" + appId + ".json", so keys "K" and
			// "A" give ".../K/A.json". It is sent as a GET with only the config headers.
			string placementUrl = configBaseUrl + "/" + apiKey + "/" + appId + ".json";
			DispatchInternalWebRequest(placementUrl, null, ProcessConfigurationData, HandleConfigurationError, true);
		}

		public void SubmitAdUnitDataRequest(AdUnit adUnit) {
			// Until the configuration has validated the app, adServer is unset, so requests wait
			// in the queue.
			if (AdManager.Instance.currentState == AdManager.AdManagerState.Validated) {
				DispatchAdUnitInfoRequest(adUnit);
			} else {
				preconfigurationPlacementValidationRequests.Add(adUnit);
			}
		}

		public void ResolvePendingPlacementValidationRequests() {
			foreach (AdUnit adUnit in preconfigurationPlacementValidationRequests) {
				DispatchAdUnitInfoRequest(adUnit);
			}
			// The queue is set to null after draining. This must therefore run only once, after
			// which SubmitAdUnitDataRequest must see the Validated state.
			preconfigurationPlacementValidationRequests = null;
		}

		public static void SubmitRemoteEvent(RemoteEventData eventData) {
			// Posts the event JSON to trackingServer plus the event's suffix with the generic
			// headers. There is no success handler, and failures are only logged.
			DispatchInternalWebRequest(trackingServer + eventData.destinationUrlSuffix, eventData.Json, null, HandleSentEventError);
		}

		public static void SubmitVastEvent(IVastEvent vastEvent) {
			List<String> trackingUrls = vastEvent.trackingUrls;
			foreach (String url in trackingUrls) {
				// Each VAST tracking URL is fetched as a plain GET, without headers or callbacks,
				// so its result is ignored.
				Instance.StartCoroutine(Instance.SendWebRequest(url, null, null, null, null, null));
			}
		}

		public void SubmitPrefabDownload(Object3dAdUnit adUnit, String url, DownloadHandler callback) {
			StartCoroutine(StartPrefabAcquisition(adUnit, url, callback));
		}

		public void TerminateAllConnections() {
			// Stops every coroutine on this object, so in-flight requests never call their
			// callbacks. Clearing the lock keeps later prefab loads from waiting forever.
			StopAllCoroutines();
			loadFromCacheCoroutine = null;
		}

		private IEnumerator StartPrefabAcquisition(Object3dAdUnit adUnit, string url, DownloadHandler callback) {
			// Checked once per frame, so queued loads start one after another in the frame after
			// the running load clears the lock.
			while (loadFromCacheCoroutine != null) {
				// Allow current cache load item to complete before proceeding
				yield return null;
			}

			// The lock is claimed before the load starts, so other waiting acquisitions keep
			// waiting.
			loadFromCacheCoroutine = LoadFromCacheOrDownload(adUnit, url, callback);
			yield return StartCoroutine(loadFromCacheCoroutine);
		}

		private IEnumerator LoadFromCacheOrDownload(Object3dAdUnit adUnit, string dataSourceURL, DownloadHandler callback) {
			GameObject prefab = null;

			string urlMd5 = QuarafenUtils.GetMd5Hash(dataSourceURL);
			// A cache hit, including a stored null, skips the download and goes straight to the
			// callback.
			if (cachedAssets.TryGetValue(urlMd5, out prefab)) {
				if (prefab != null) {
					prefab = cachedAssets[urlMd5];
				}
			} else {
				// Version 0 makes Unity's bundle cache treat any cached copy of this URL as
				// current.
				WWW www = WWW.LoadFromCacheOrDownload(dataSourceURL, 0);
				while (!www.isDone) {
					yield return null;
				}

				// On a download error the lock is released and the callback receives null.
				if (!string.IsNullOrEmpty(www.error)) {
					QuarafenLogger.LogWarning("Error while downloading: " + www.error);
					loadFromCacheCoroutine = null;
					callback(null);
					yield break;
				}

				AssetBundle bundle = www.assetBundle;
				// Only the first asset name in the bundle is loaded, requested as a GameObject.
				AssetBundleRequest request = bundle.LoadAssetAsync(bundle.GetAllAssetNames()[0], typeof(GameObject));
				yield return request;

				// The as-cast stores null when the asset is not a GameObject. That null is cached,
				// and the callback receives it after the bundle and request are released.
				cachedAssets[urlMd5] = request.asset as GameObject;
				if (cachedAssets[urlMd5] == null) {
					prefab = null;
					bundle.Unload(false);
					www.Dispose();
					loadFromCacheCoroutine = null;
					callback(prefab);
					yield break;
				} else {
					prefab = cachedAssets[urlMd5];
					// The cached prefab is stored inactive.
					cachedAssets[urlMd5].SetActive(false);
				}
				// Unload(false) frees the bundle's files but keeps the prefab already loaded from
				// it.
				bundle.Unload(false);
				www.Dispose();
			}
			loadFromCacheCoroutine = null;
			callback(prefab);
		}

		/**
		 * Static Network Manager Routines
		 */

		private static void DispatchInternalWebRequest(string url, string postJson, ResponseHandler successCallback, ResponseHandler errorCallback, bool isConfigRequest = false) {
			// Configuration requests carry only the Accept header, and all other internal requests
			// carry the full generic header set.
			Instance.StartCoroutine(Instance.SendWebRequest(url, isConfigRequest ? _configHeaders : _genericHeaders, postJson, successCallback, errorCallback, null));
		}

		private static void DispatchVastRequest(string url, AdUnitInfo info, ResponseHandler successCallback, ResponseHandler errorHandler) {
			// VAST requests go without headers and carry the ad unit info as origin, so the
			// response handlers can update that ad unit.
			Instance.StartCoroutine(Instance.SendWebRequest(url, null, null, successCallback, errorHandler, new RemoteOriginData(info)));

		}

		// Remote request routines
		private static readonly string STATUS_REGEX = @"\d{3}";
		private IEnumerator SendWebRequest(string url, Dictionary<string, string> headers, string postJson, ResponseHandler successCallback, ResponseHandler errorCallback, RemoteOriginData origin) {
			byte[] postData = null;
			if (postJson != null) {
				UTF8Encoding encoding = new UTF8Encoding();
				postData = encoding.GetBytes(postJson);
			}

			QuarafenLogger.LogDebug("Sending web request: " + url + ", " + postJson);

			WWW www;
			// With no headers the request is a GET unless a body exists. With headers the request
			// goes through the header-taking constructor, with or without a body.
			if (headers == null) {
				if (postJson == null) {
					www = new WWW(url);
				} else {
					www = new WWW(url, postData);
				}
			} else {
				www = new WWW(url, postData, headers);
			}
				
			float waitTimer = 0f;
			// The timeout is measured in scaled frame time. With requestTimeout 10 at 60 fps, that
			// allows about 600 frames.
			while (!www.isDone && waitTimer < requestTimeout) {
				waitTimer += Time.deltaTime;
				yield return null;
			}

			// 500 stands for both a timeout and a missing or unreadable STATUS header, so those
			// responses always reach the error callback.
			int status = 500;
			if (!www.isDone) {
				QuarafenLogger.LogInfo("Request timed out.");
				www.Dispose();
				if (errorCallback != null) errorCallback(new RemoteResponseData(status, "Request timed out", null, null), origin);
				yield break;
			} else {
				try {
					if (www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS")) {
                        // If the header has no three-digit run, GetStatus returns an empty string,
                        // int.Parse throws, and the empty catch leaves status at 500.
                        status = int.Parse(GetStatus(www.responseHeaders["STATUS"]));
                    }
				} catch (Exception) {
					
				}
			}

			RemoteResponseData response = new RemoteResponseData(status, www.error, www.text, www.bytes);
			www.Dispose();
			// Only exactly 200 counts as success, so 201 or 204 responses go to the error
			// callback.
			if (status == 200) {
				if (successCallback != null) successCallback(response, origin);
			} else {
				if (errorCallback != null) errorCallback(response, origin);
			}
		}
			
		private static void HandleVastDataResponse(RemoteResponseData response, RemoteOriginData origin) {
			// An unparseable body, reported as null, triggers a retry of the ad unit's original
			// resourceUrl, not the wrapper URL, after a 2 s delay. Retries stop after
			// VastAdDataCollection.MAX_VAST_RETRIES, and then the placement is failed.
			VastData vastData = VastParser.Parse(Encoding.UTF8.GetString(response.bytes));

			if (vastData == null) {
				int retryCount = origin.adUnitInfo.vastAdData.retryCount;

				if (retryCount < VastAdDataCollection.MAX_VAST_RETRIES) {
					origin.adUnitInfo.vastAdData.retryCount++;

					// The count is logged before the increment, so the first retry is reported as
					// attempt 0.
					QuarafenLogger.LogDeveloper(String.Format("Retrying VAST request, Attempt {0}", retryCount));
					Instance.StartCoroutine(Instance.DelayedVastRetry(origin.adUnitInfo.resourceUrl, origin.adUnitInfo));
				} else {
					QuarafenLogger.LogInfo(String.Format("Could not fill VAST request after {0} retries.", VastAdDataCollection.MAX_VAST_RETRIES));
					AdManager.HandleAdUnitFailure(origin.adUnitInfo.placementId);
				}

				return;
			}

			QuarafenLogger.LogDeveloper(String.Format("Parsed VAST type:{0}", vastData.adType));
			if (VastAdType.Wrapper == vastData.adType) {
				// Each wrapper is recorded, and its ad tag URI is requested with these same
				// handlers, so the chain continues until an inline ad arrives.
				origin.adUnitInfo.vastAdData.wrappers.Add(vastData);
				DispatchVastRequest(vastData.vastAdTagUri, origin.adUnitInfo, HandleVastDataResponse, HandleVastRequestError);
			} else if (VastAdType.InLine == vastData.adType) {
				origin.adUnitInfo.vastAdData.inline = vastData;
				// Tracking URLs are built before the media file is resolved, so the error event
				// sent on a failed resolve has URLs to report to.
				origin.adUnitInfo.vastAdData.InitTrackingUrls();

				if (origin.adUnitInfo.vastAdData.ResolveMediaFile()) {
					QuarafenLogger.LogDebug(String.Format("Vast ad resolved to url: {0}", origin.adUnitInfo.vastAdData.sourceUrl));
					Instance.HandleAdUnitInfoSuccess(origin.adUnitInfo);
				} else {
					SubmitVastEvent(new VastErrorEvent(origin.adUnitInfo.vastAdData));

					QuarafenLogger.LogDebug("Could not resolve Vast media file. File types were not compatible, or bitrates too low.");
					AdManager.HandleAdUnitFailure(origin.adUnitInfo.placementId);
				}
			} else {
				QuarafenLogger.LogError("The adType returned in vast response is not Wrapper or Inline");
			}
		}

		private IEnumerator DelayedVastRetry(string url, AdUnitInfo adUnitInfo) {
			// Waits 2 s of scaled time before sending the retry.
			yield return new WaitForSeconds(2f);
			DispatchVastRequest(url, adUnitInfo, HandleVastDataResponse, HandleVastRequestError);
		}

		// Response data processors - configuration
		private static void ProcessConfigurationData(RemoteResponseData response, RemoteOriginData origin) {
			QuarafenLogger.LogDeveloper("Configuration loaded: " + response.text);
			try {
				// Dashed keys are turned into camelCase first, so JsonUtility can match them to
				// the Config field names.
				string rawJson = QuarafenUtils.ConvertDashToCamelCase(response.text);
				Config config = JsonUtility.FromJson<Config>(rawJson);
				// A disabled app causes a FatalError before any value is applied, so the defaults
				// stay in place.
				if (!config.active) {
					QuarafenLogger.LogWarning("This app has been disabled. Please contact Quarafen customer service to re-enable this app.");
					AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
					return;
				}
				requestTimeout = config.requestTimeoutMs / 1000f;
				trackingServer = config.trackingServer;
				adServer = config.adServer;
				gazeMinSize = config.gazeMinSize;
				gazeMinDotProduct = config.gazeMinDotProduct;
			} catch (Exception e) {
				QuarafenLogger.LogError("Failed to parse application configuration: " + e.Message);
				AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
				return;
			}
			QuarafenLogger.LogInfo("Quarafen platform initialized successfully");
			// Validated is set only after every value, including adServer, has been stored.
			AdManager.Instance.SetState(AdManager.AdManagerState.Validated);
		}

		private void ProcessAdUnitInfo(RemoteResponseData response, RemoteOriginData origin) {
			QuarafenLogger.LogDebug("Ad unit info received: " + response.text);
			AdUnitInfo adUnitInfo;
			string placementId;
			string parseErrorMessage;
			// The placement id can be null on failure, when the payload had none, and AdManager
			// receives it as null.
			if (TryParseAdUnitInfo(response.text, out adUnitInfo, out placementId, out parseErrorMessage)) {
				if (adUnitInfo.isVast) {
					// For VAST, the placement update is reported before the wrapper and inline
					// chain starts, and the ad unit reaches AdManager only when the chain
					// resolves.
					AdManager.HandlePlacementUpdate(placementId, adUnitInfo.sandbox);
					DispatchVastRequest(adUnitInfo.resourceUrl, adUnitInfo, HandleVastDataResponse, HandleVastRequestError);
				} else {
					HandleAdUnitInfoSuccess(adUnitInfo);
				}
			} else {
				AdManager.HandleAdUnitFailure(placementId);
			}
		}

		private void HandleAdUnitInfoSuccess(AdUnitInfo info) {
			QuarafenLogger.LogInfo("Received ad unit data for placement: " + info.placementId);
			AdManager.TryLoadAdUnitInfo(info);
		}

		private static void HandleAdUnitInfoRemoteError(RemoteResponseData response, RemoteOriginData origin) {
			string placementId = null;
			// The two known causes are checked in order. placementId stays null unless the
			// invalid-placement message provided one.
			if (response.IsAppPaused()) {
				QuarafenLogger.LogWarning("App is not live. Please visit the publisher portal to set it to live.");
			} else if (response.IsInvalidPlacement(out placementId)) {
				QuarafenLogger.LogWarning(String.Format("Invalid placement ID: [{0}]. Make sure your placement ID is correct and that your placement is not paused in the developer portal.", placementId));
			} else {
				QuarafenLogger.LogError(String.Format("Placement validation failed - {0}", response.ToString()));
			}
			AdManager.HandleAdUnitFailure(placementId);
		}

		private bool TryParseAdUnitInfo(string jsonText, out AdUnitInfo successfulAdUnitInfo, out string placementId, out string parseError) {
			successfulAdUnitInfo = null;
			placementId = null;
			parseError = string.Empty;

			Placement placementData = JsonUtility.FromJson<Placement>(jsonText);

			// A payload without an id is rejected before anything else is read.
			if (placementData.id != null) {
				placementId = placementData.id;
			} else {
				parseError = "Placement Id key not present in payload.";
				return false;
			}

			if (placementData.message != null) {
				if (placementData.message == "placement paused, set to sandbox or live") {
					QuarafenLogger.LogWarning("The placement is paused, so no ad unit was received. Please set the placement to sandbox or live in the developer portal.");
					AdManager.TryDeactivatePlacement(placementId);
					return false;
				} else if (placementData.message == "application paused, set placement to sandbox") {
					QuarafenLogger.LogWarning("The application is paused, but the placement is set to live. Please set the placement to sandbox or the app to live in the developer portal.");
					AdManager.TryDeactivatePlacement(placementId);
					return false;
				} else if (placementData.message == "no fill") {
					AdManager.NoFill = true;
					AdManager.HandlePlacementUpdate(placementId, placementData.sandbox);
					return false;
				} else {
					// An unrecognised message is only logged, and parsing continues as if no
					// message were present.
					QuarafenLogger.LogException("Received unexpected message from server: " + placementData.message);
				}
			}

			try {
				string requestId = placementData.requestId;
				string rawAdUnitType = placementData.type;
				string resourceUrl = placementData.url;
				string adType = placementData.adType;
				string adId = placementData.adId ?? string.Empty;
				string clickThroughUrl = placementData.clickthroughUrl;
				bool sandbox = placementData.sandbox;
				TimeSpan duration;
				TimeSpan.TryParse(placementData.duration, out duration); // Parse error is ok, defaults to 0
				bool isVast = placementData.vast;

				switch (rawAdUnitType) {
				case "object3d":
					// Object 3D units ignore the clickthrough URL, duration and VAST flag, and use
					// -1 for duration and false for VAST.
					successfulAdUnitInfo = new AdUnitInfo(PlacementType.Object3d, placementId, adType, adId, requestId, resourceUrl, sandbox, null, -1f, false);
					break;
				case "interstitial":
					// The duration is a TimeSpan string, so "00:00:30" gives 30 seconds.
					successfulAdUnitInfo = new AdUnitInfo(PlacementType.Interstitial, placementId, adType, adId, requestId, resourceUrl, sandbox, clickThroughUrl, (float)duration.TotalSeconds, isVast);
					break;
				default:
					QuarafenLogger.LogError("Unexpected placement type: " + rawAdUnitType);
					return false;
				}
			} catch (Exception e) {
				QuarafenLogger.LogError(String.Format("Received empty placement payload from server: {0}", e.Message));
				return false;
			}
			return true;
		}

		private void DispatchAdUnitInfoRequest(AdUnit adUnit) {
			QuarafenLogger.LogInfo("Requesting ad unit for placement: " + adUnit.PlacementId);

			// Builds a one-element JSON array, so placement "P1" is posted as ["P1"] to adServer.
			string postJson = "[\"" + adUnit.PlacementId + "\"]";
			DispatchInternalWebRequest(adServer, postJson, ProcessAdUnitInfo, HandleAdUnitInfoRemoteError);
		}

		private static void HandleConfigurationError(RemoteResponseData response, RemoteOriginData origin) {
			if (response.status == 404) {
				QuarafenLogger.LogWarning("App not found. Please check your API Key and App ID and try again.");
			} else if (response.status == 500) {
				// 500 is also the status SendWebRequest assigns on timeout or an unreadable status
				// line, so this message covers those cases too.
				QuarafenLogger.LogWarning("Unable to resolve host. Please check your internet connection and try again.");
			} else {
				QuarafenLogger.LogError("Connection error sending configuration - " + response.ToString());
			}

			// Every configuration failure ends in FatalError, whatever the status.
			AdManager.Instance.SetState(AdManager.AdManagerState.FatalError);
		}

		private static void HandleSentEventError(RemoteResponseData response, RemoteOriginData origin) {
			QuarafenLogger.LogError("Connection error sending event - " + response.ToString());
		}

		private static void HandleVastRequestError(RemoteResponseData response, RemoteOriginData origin) {
			QuarafenLogger.LogError("Error request vast data - " + response.ToString());
			// origin is always set for VAST requests, so adUnitInfo is available here.
			AdManager.HandleAdUnitFailure(origin.adUnitInfo.placementId);
		}

		private string GetStatus(string statusHeader) {
			// Returns an empty string when no three-digit run exists.
			return Regex.Match (statusHeader, STATUS_REGEX).Value;
		}

		/**
		 * HTTP Headers
		 */

		private static void InitializeHeaders() {
			_configHeaders = new Dictionary<string, string> ();
			_configHeaders [HeaderKeys.ACCEPT] = "application/json";

			_genericHeaders = new Dictionary<string, string> ();
			_genericHeaders [HeaderKeys.ACCEPT] = "application/json";
			// The API key and app id are copied from AdManager when the headers are built, so
			// later changes to them take effect only after Initialize runs again.
			_genericHeaders [HeaderKeys.API_KEY] = AdManager.Instance.apiKey;
			_genericHeaders [HeaderKeys.APP_KEY] = AdManager.Instance.appId;
			_genericHeaders [HeaderKeys.CONTENT_TYPE] = "application/json";
			_genericHeaders [HeaderKeys.DEVICE_ID] = SystemInfo.deviceUniqueIdentifier;
			// The HMD header is added only when a VR device name or model is non-empty, in the
			// form "name | model".
			if (VRSettings.loadedDeviceName != string.Empty || VRDevice.model != string.Empty) {
				_genericHeaders [HeaderKeys.HMD] = VRSettings.loadedDeviceName + " | " + VRDevice.model;
			}
			_genericHeaders [HeaderKeys.PLATFORM] = Application.platform.ToString ();
			_genericHeaders [HeaderKeys.PLUGIN_VERSION] = AdManager.PLUGIN_VERSION_NUMBER;
			_genericHeaders [HeaderKeys.SESSION_ID] = _sessionId;

			// The advertising id is sent only when Initialize received a non-null value.
			if (_advertisingId != null) {
				_genericHeaders [HeaderKeys.ADVERTISING_ID] = _advertisingId;
			}
		}
	}

	/// <summary>
	/// Holds one finished request: status (500 on timeout or an unreadable status line), the WWW
	/// error, body text and raw bytes. ToString gives "(404): error, text".
	/// </summary>
	public struct RemoteResponseData {
		public int status;
		public string error;
		public string text;
		public byte[] bytes;

		public RemoteResponseData(int status, string error, string text, byte[] bytes) {
			this.status = status;
			this.error = error;
			this.text = text;
			this.bytes = bytes;
		}

		public override string ToString() {
			return string.Format("({0}): {1}, {2}", status, error, text);
		}

		public bool IsInvalidPlacement(out string placementId) {
			placementId = null;
			// An empty or missing body cannot name an invalid placement.
			if (string.IsNullOrEmpty(this.text)) {
				return false;
			}

			RemoteResponse response = JsonUtility.FromJson<RemoteResponse>(this.text);
			string message = response.message;

			// Only this exact message counts. The id then comes from the same JSON body.
			if (message == "invalid placement id") {
				placementId = response.id;
				return true;
			}
			return false;
		}

		public bool IsAppPaused() {
			// Needs status 400 and a body of exactly "app not live".
			return status == 400 && text.Equals("app not live");
		}
			
	}

	/// <summary>
	/// Request context passed through to response handlers. Only VAST requests set it, and every
	/// other request passes null, so those handlers must not dereference it.
	/// </summary>
	public class RemoteOriginData {
		public AdUnitInfo adUnitInfo;

		public RemoteOriginData(AdUnitInfo adUnitInfo) {
			this.adUnitInfo = adUnitInfo;
		}
	}

	/// <summary>
	/// Writes filtered log messages to Unity's console and to DebugUi. A message prints only when
	/// logVerbosity is at least its level, so this relies on the numeric order of the Verbosity
	/// members. The default Warn shows warnings and any levels ordered below it.
	/// </summary>
	public class QuarafenLogger {
		public static Verbosity logVerbosity = Verbosity.Warn;

		private const string STANDARD_PREFIX = "[Quarafen] ";
		private const string EXCEPTION_PREFIX = "[Quarafen Exception] ";

		public static void LogDeveloper(string message) {
			if (logVerbosity >= Verbosity.Developer) {
				message = STANDARD_PREFIX + message;
				Debug.Log(message);
				DebugUi.AddMessageToQueue(message);
			}
		}

		public static void LogDebug(string message) {
			if (logVerbosity >= Verbosity.Debug) {
				message = STANDARD_PREFIX + message;
				Debug.Log(message);
				DebugUi.AddMessageToQueue(message);
			}
		}

		public static void LogInfo(string message) {
			if (logVerbosity >= Verbosity.Info) {
				message = STANDARD_PREFIX + message;
				Debug.Log(message);
				DebugUi.AddMessageToQueue(message);
			}
		}

		public static void LogWarning(string message) {
			if (logVerbosity >= Verbosity.Warn) {
				message = STANDARD_PREFIX + message;
				Debug.LogWarning(message);
				DebugUi.AddMessageToQueue(message);
			}
		}

		public static void LogError(string message) {
			if (logVerbosity >= Verbosity.Error) {
				message = STANDARD_PREFIX + message;
				Debug.LogError(message);
				DebugUi.AddMessageToQueue(message);
			}
		}

		public static void LogException(string message) {
			if (logVerbosity >= Verbosity.Exception) {
				// Exceptions use their own prefix but go through Debug.LogError like errors.
				message = EXCEPTION_PREFIX + message;
				Debug.LogError(message);
				DebugUi.AddMessageToQueue(message);
			}
		}
	}
}
