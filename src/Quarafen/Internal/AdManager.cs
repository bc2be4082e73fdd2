/*
 * Manages a single shared ad state machine and the per-placement ad unit slots that the rest of
 * the plugin goes through. Initialize creates the scene-persistent helper object and waits for app
 * data. It then starts file and platform services, fetches the advertising ID and moves into
 * AcquiringConfigurationData, which submits the configuration request. Scene placements register
 * here and are matched with interstitial or 3D-object ad units as those units receive data, finish
 * downloading or finish preparing a stream. Interstitial video plays by storing a
 * PlayOperationInfo and loading the player scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Quarafen.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Debug=UnityEngine.Debug;
using Quarafen;
using UnityEngine.Video;

namespace Quarafen.Internal
{ 
	/// <summary>
	/// A singleton class that is responsible for creating game objects, initializing the Quarafen SDK and ad promotion engine. 
	/// </summary>
	public sealed class AdManager
	{
		/// <summary>
		/// Represents the version number of this plugin.
		/// </summary>
		public const string PLUGIN_VERSION_NUMBER = "1.7.0";

		public const string QUARAFEN_LAYER_NAME = "Quarafen";

		public const string CONFIG_BASE_URL = "http://config.adplatform.example";
		public const string SAMPLE_API_KEY = "YOUR_SAMPLE_API_KEY";
		public const string SAMPLE_APP_ID = "YOUR_SAMPLE_APP_ID";

		/// <summary>
		/// Compared against squared distances, so it works as a true distance only because 1
		/// squared is still 1; a different value would need squaring to keep the same meaning.
		/// </summary>
		private const float MIN_PLACEMENT_DISTANCE = 1f;

		/// <summary>
		/// Raised at the end of SetState, after the new state's side effects have run.
		/// </summary>
		public event GenericHandler StateChanged;

		public static bool NoFill { get; set; }

		public string apiKey { get { return _apiKey; } }
		public string appId { get { return _appId; } }
		public InternalStreamMode StreamMode { get { return _streamMode; } }

		public AdManagerState currentState { get { return _currentState; } }

		/// <summary>
		/// Holds at most one interstitial ad unit per placement ID, and a null value marks an empty
		/// slot; entries survive scene loads, unlike the scene placement maps.
		/// </summary>
		public Dictionary<string, InterstitialAdUnit> InterstitialAdUnitQueuesByPlacementId { 
			get { return _interstitialAdUnitQueuesByPlacementId; } } 
		public List<InterstitialAdUnit> activeInterstitialAdUnits { get { return _activeInterstitialAdUnits; } }

		/// <summary>
		/// Caches the layer index on first read; if the layer is not defined, NameToLayer returns
		/// -1, so the lookup is repeated on every read.
		/// </summary>
		public static int QuarafenLayer
		{
			get
			{
				if (_quarafenLayer == -1)
				{
					_quarafenLayer = LayerMask.NameToLayer(QUARAFEN_LAYER_NAME);
				}
				return _quarafenLayer;
			}
		}

		private string _apiKey;
		private string _appId;
		private InternalStreamMode _streamMode;

		/// <summary>
		/// One list per 3D-object placement ID, holding units in every stage: waiting for data,
		/// downloading, or ready with a prefab.
		/// </summary>
		private Dictionary<string, List<Object3dAdUnit>> _object3dAdUnitQueuesByPlacementId = new Dictionary<string, List<Object3dAdUnit>>();
		private Dictionary<string, InterstitialAdUnit> _interstitialAdUnitQueuesByPlacementId = new Dictionary<string, InterstitialAdUnit>();
		
		private List<InterstitialAdUnit> _activeInterstitialAdUnits = new List<InterstitialAdUnit>();
		
		private AdManagerState _currentState;
		private static int _quarafenLayer = -1;

		/// <summary>
		/// Built once when the type is first used; the private constructor keeps this the only
		/// instance.
		/// </summary>
		private static readonly AdManager _instance = new AdManager();

		/// <summary>
		/// Parent of the platform, connection and video load components, and of any video player,
		/// so they all outlive scene changes.
		/// </summary>
		private GameObject scenePersistentGo;
		/// <summary>
		/// Placements found in the current scene only; both maps are replaced on every scene load,
		/// so the same IDs can register again in the next scene.
		/// </summary>
		private Dictionary<string, PlacementAccessor> sceneInterstitialPlacementsByPlacementId = new Dictionary<string, PlacementAccessor>();
		private Dictionary<string, PlacementAccessor> sceneObject3dPlacementsByPlacementId = new Dictionary<string, PlacementAccessor>();

		public VideoPlayer activeVideoPlayer;

		/// <summary>
		/// Set just before the player scene loads and read from there to find the ad unit and the
		/// scene to return to.
		/// </summary>
		public PlayOperationInfo currentPlayOperationInfo;

		public class PlayOperationInfo
		{
			public string placementId;
			public InterstitialAdUnit adUnit;
			public string returningScene;

			public PlayOperationInfo(string placementId, InterstitialAdUnit adUnit, string returningScene)
			{
				this.placementId = placementId;
				this.adUnit = adUnit;
				this.returningScene = returningScene;
			}
		}

		private AdManager() { }

		public static AdManager Instance { get { return _instance; } }

		/// <summary>
		/// Accepts only flat or spherical video units; any other type, or a null unit, returns
		/// false without touching currentPlayOperationInfo or changing scenes.
		/// </summary>
		public bool TryLoadPlayerScene(string placementId, InterstitialAdUnit loadedAdUnit, string returningScene)
		{
			if(loadedAdUnit == null)
			{
				QuarafenLogger.LogInfo("No ad unit available, unable to play interstitial content.");
				return false;
			}

			if(loadedAdUnit.info.adType != AdType.VideoSpherical && loadedAdUnit.info.adType != AdType.VideoFlat)
			{
				QuarafenLogger.LogError("Unexpected ad type [" + loadedAdUnit.info.adType + "] for video");
				return false;
			}
			
			// Has to be stored before LoadScene, because the player scene needs it as soon as it
			// starts.
			currentPlayOperationInfo = new PlayOperationInfo(placementId, loadedAdUnit, returningScene);
			SceneManager.LoadScene("QuarafenPlayer");

			return true;
		}

		/// <summary>
		/// Sets the Quarafen Ad Manager's state. 
		/// </summary>
		/// <param name="targetState">The state that the Ad Manager should switch to.</param>
		public void SetState(AdManagerState targetState)
		{
			// Setting the current state again is refused, so its side effects and StateChanged
			// never run twice for one state.
			if (targetState == _currentState)
			{
				QuarafenLogger.LogError("Invalid operation - Ad manager state is already in target state: " + targetState);
				return;
			}

			_currentState = targetState;

			// Decide which methods to run based on the state being changed to.
			switch (targetState)
			{
				// Config request uses the key and app ID set in HandleAppDataLoaded, so this state
				// must not be entered before that handler has run.
				case AdManagerState.AcquiringConfigurationData:
					RemoteConnectionManager.SubmitConfigurationDataRequest(CONFIG_BASE_URL, _apiKey, _appId);
					break;
				// Placement validation requests that were waiting are resolved first, then the
				// session start is reported using unscaled time.
				case AdManagerState.Validated:
					RemoteConnectionManager.Instance.ResolvePendingPlacementValidationRequests();
					RemoteConnectionManager.SubmitRemoteEvent(new BeginSessionEvent(Time.unscaledTime));

					break;
				case AdManagerState.FatalError:
					RemoteConnectionManager.Instance.TerminateAllConnections();
					break;
			}

			if(StateChanged != null) StateChanged();
		}

		/**
         * Trying to load in an ad unit to prevent the wait time of a callback to load all resources
         */
		public static void TryEnqueueInterstitialAdUnit(PlacementAccessor placement)
		{
			// Indexes the dictionary directly, so the caller must already have added the placement
			// ID. A non-null slot means a unit is already queued, which makes the capacity one
			// unit per placement.
			if(Instance._interstitialAdUnitQueuesByPlacementId[placement.PlacementId] != null)
			{
				QuarafenLogger.LogWarning("Placement (id: " + placement.PlacementId + ") already has the maximum number of ad units in its queue");
				return;
			}

			Instance._interstitialAdUnitQueuesByPlacementId[placement.PlacementId] = new InterstitialAdUnit(placement);
		}

		public static bool TryRegisterObject3dPlacement(PlacementAccessor accessor)
		{
			// Rejects a placement whose squared distance to any registered 3D placement is below
			// the minimum. For example, positions (0,0,0) and (0.6,0.6,0) give 0.36 + 0.36 = 0.72,
			// which is under 1, so it returns false and nothing is added.
			Vector3 position = accessor.hierarchyPlacement.transform.position;

			foreach (KeyValuePair<string, PlacementAccessor> pair in Instance.sceneObject3dPlacementsByPlacementId)
			{
				Vector3 placementPosition = pair.Value.hierarchyPlacement.transform.position;
				float sqrDistance = (position - placementPosition).sqrMagnitude;
				if (sqrDistance < MIN_PLACEMENT_DISTANCE) return false;
			}

			// Add throws if this ID is already registered in the current scene.
			Instance.sceneObject3dPlacementsByPlacementId.Add(accessor.PlacementId, accessor);

			return true;
		}

		/// <summary>
		/// Hands over a ready unit if there is one. Otherwise it takes over a queued unit whose
		/// placement has no hierarchy object, or else queues a new unit. A placement ID seen for
		/// the first time gets an empty list before its first unit.
		/// </summary>
		public static void RequestNextObject3dAdUnit(PlacementAccessor placement)
		{
			if (Instance._object3dAdUnitQueuesByPlacementId.ContainsKey(placement.PlacementId))
			{
				List<Object3dAdUnit> o3auList = Instance._object3dAdUnitQueuesByPlacementId[placement.PlacementId];

				if(o3auList.Count > 0)
				{
					// A non-null Prefab marks a unit as ready; it is removed from the list before
					// HandleAdUnitReady so it cannot be handed out twice.
					Object3dAdUnit readyAdUnit = o3auList.FirstOrDefault(o3au => o3au.Prefab != null);

					if (readyAdUnit != null)
					{
						Instance._object3dAdUnitQueuesByPlacementId[placement.PlacementId].Remove(readyAdUnit);
						placement.HandleAdUnitReady(readyAdUnit);
						return;
					}

					// Reassigning the placement lets this placement receive that unit later
					// instead of creating another one; no new unit is queued in this case.
					Object3dAdUnit queuedAdUnit = o3auList.FirstOrDefault(o3au => o3au.Placement.hierarchyPlacement == null);
					if (queuedAdUnit != null)
					{
						queuedAdUnit.Placement = placement;
						return;
					}
				}

				EnqueueNewObject3dAdUnit (placement);
				return;
			}

			Instance._object3dAdUnitQueuesByPlacementId.Add(placement.PlacementId, new List<Object3dAdUnit>());
			EnqueueNewObject3dAdUnit (placement);
		}
		
		private static void EnqueueNewObject3dAdUnit (PlacementAccessor placement)
		{
			Object3dAdUnit adUnit = new Object3dAdUnit(placement);
			Instance._object3dAdUnitQueuesByPlacementId[placement.PlacementId].Add(adUnit);
		}

		public static void RegisterInterstitialPlacement(PlacementAccessor placement)
		{
			QuarafenLogger.LogDeveloper("Registering placement of type: " + placement.PlacementType);

			// A second registration of the same ID in one scene is deactivated and never touches
			// the ad unit slot.
			if (Instance.sceneInterstitialPlacementsByPlacementId.ContainsKey(placement.PlacementId))
			{
				QuarafenLogger.LogWarning("Only one interstitial placement of a given ID is allowed per scene.");
				placement.Deactivate();
				return;
			}

			Instance.sceneInterstitialPlacementsByPlacementId.Add(placement.PlacementId, placement);

			// Creates an empty slot the first time an ID is seen, so TryEnqueueInterstitialAdUnit
			// can index it safely.
			if (!Instance._interstitialAdUnitQueuesByPlacementId.ContainsKey(placement.PlacementId))
			{
				Instance._interstitialAdUnitQueuesByPlacementId.Add(placement.PlacementId, null);
			}

			InterstitialAdUnit adUnit = Instance._interstitialAdUnitQueuesByPlacementId[placement.PlacementId];

			if(adUnit == null)
			{
				TryEnqueueInterstitialAdUnit(placement);
				return;
			}

			// A unit with no info has not received its data yet; the transfer happens later, from
			// the download or prepare path.
			if(adUnit.info == null)//i.e. ad unit is still in the middle of downloading. Data is not ready yet
			{
				return;
			}

			//Move over any data we have on disk but was downloaded before the placement was registered
			placement.UpdatePlacement(adUnit.info.sandbox);

			// Transfers only when the video is playable: it is on disk, streaming is forced, or
			// streaming is enabled and the shared video player has finished preparing. A placement
			// that already holds a unit keeps it.
			if(adUnit.fileLocation != null || Instance.StreamMode == InternalStreamMode.Forced || (Instance.StreamMode == InternalStreamMode.Enabled && Instance.activeVideoPlayer.isPrepared))
			{
				InterstitialPlacement iPlacement = (InterstitialPlacement)placement.hierarchyPlacement;
				if(iPlacement.loadedAdUnit == null)
				{
					TransferAdUnitFromQueueToPlacement(placement, iPlacement, adUnit);
				}
			}
		}

		public static void TransferAdUnitFromQueueToPlacement(PlacementAccessor accessor, InterstitialPlacement placement, InterstitialAdUnit adUnit)
		{
			QuarafenLogger.LogDeveloper("Transferring ad unit from queue to placement");

			// Order matters: the placement gets the unit and the slot is emptied, possibly
			// refilled, before the accessor is told the unit is ready.
			placement.loadedAdUnit = adUnit;
			DequeueInterstitialAdUnit(accessor);
			accessor.HandleAdUnitReady(adUnit);
		}

		public static void RegisterInterstitialAdUnit(InterstitialAdUnit adUnit)
		{
			// Duplicate registrations and unknown removals are logged as errors and leave the list
			// unchanged.
			if (Instance.activeInterstitialAdUnits.Contains(adUnit))
			{
				QuarafenLogger.LogError("Attempted to register interstitial ad unit that already exists, aborting...");
				return;
			}

			QuarafenLogger.LogDebug("Registered interstitial ad unit with placement ID: " + adUnit.PlacementId);
			Instance.activeInterstitialAdUnits.Add(adUnit);
		}

		public static void UnregisterInterstitialAdUnit(InterstitialAdUnit adUnit)
		{
			if (Instance.activeInterstitialAdUnits.Contains(adUnit))
			{
				Instance.activeInterstitialAdUnits.Remove(adUnit);
				QuarafenLogger.LogDebug("Unregistered interstitial ad unit with placement ID: " + adUnit.PlacementId);
				return;
			}
			QuarafenLogger.LogError("Attempted to unregister interstitial ad unit that doesn't exist, aborting...");
		}

        /// <summary>
        /// Prepares an <see cref="AdManager"/> to handle a failure case set off by the network or any other sort of error.
        /// </summary>
        /// <param name="placementId">The placement identifier of the queue to clear.</param>
		public static void HandleAdUnitFailure(string placementId)
		{
			// Null or empty IDs are ignored without logging.
			if(string.IsNullOrEmpty(placementId)) return;

			if(Instance._interstitialAdUnitQueuesByPlacementId.ContainsKey(placementId))
			{
				// Empties the interstitial slot so a later registration or request can queue a
				// fresh unit.
				Instance._interstitialAdUnitQueuesByPlacementId[placementId] = null;
			}
			else if(Instance._object3dAdUnitQueuesByPlacementId.ContainsKey(placementId))
			{
				// Removes only the first 3D unit with a matching ID; First throws if the list
				// holds none.
				Instance._object3dAdUnitQueuesByPlacementId[placementId].Remove(
					Instance._object3dAdUnitQueuesByPlacementId[placementId].First(o3au => o3au.PlacementId == placementId)
				);
			}
			else
			{
				QuarafenLogger.LogError(string.Format("Placement ID {0} not found in ad unit queues.", placementId));
				return;
			}
		}

		public static void DequeueObject3dAdUnit(string placementId, Object3dAdUnit adUnit)
		{
			Instance._object3dAdUnitQueuesByPlacementId[placementId].Remove(adUnit);
		}

		private static void DequeueInterstitialAdUnit(PlacementAccessor placement)
		{
			// Empties the slot after a transfer. When streaming is disabled, a replacement unit is
			// queued at once, so the next ad can start loading while this one is shown.
			Instance._interstitialAdUnitQueuesByPlacementId[placement.PlacementId] = null;

			if(Instance._streamMode == InternalStreamMode.Disabled)
			{
				TryEnqueueInterstitialAdUnit(placement);
			}
		}

		public static void TryLoadAdUnitInfo(AdUnitInfo info)
		{
			// Data is routed by the payload's placement type. An ID that is found only in the
			// other type's map is logged as a mismatch, and the data is dropped.
			if (info.placementType == PlacementType.Interstitial)
			{
				if (Instance._interstitialAdUnitQueuesByPlacementId.ContainsKey(info.placementId))
				{
					InterstitialAdUnit iAdUnit = Instance._interstitialAdUnitQueuesByPlacementId[info.placementId];
					// The scene placement is updated with the sandbox flag before the unit loads
					// its data.
					HandlePlacementUpdate(iAdUnit.PlacementId, info.sandbox);
					iAdUnit.LoadData(info);
				}
				else if (Instance._object3dAdUnitQueuesByPlacementId.ContainsKey(info.placementId))
				{
					QuarafenLogger.LogError(string.Format("A placement ID for type Interstitial was used for an Object3d Placement. Please check the placement ID {0}",info.placementId));
				}
				else
				{
					QuarafenLogger.LogException("Received ad unit payload for Placement that did not exist in either queue.");
				}
			}
			else if(info.placementType == PlacementType.Object3d)
			{
				if (Instance._object3dAdUnitQueuesByPlacementId.ContainsKey(info.placementId))
				{
					// Gives the data to the first 3D unit that has none yet, so payloads fill
					// queued units in order; First throws if every unit already has data.
					Object3dAdUnit object3dAdUnit = Instance._object3dAdUnitQueuesByPlacementId[info.placementId].First(o3au => o3au.info == null);
					HandlePlacementUpdate(object3dAdUnit.PlacementId, info.sandbox);
					object3dAdUnit.LoadData(info);
				}
				else if (Instance._interstitialAdUnitQueuesByPlacementId.ContainsKey(info.placementId))
				{
					QuarafenLogger.LogWarning(string.Format("A placement ID for type Object3d was used for an Interstitial Placement. Please check the placement ID {0}",info.placementId));
				}
				else
				{
					QuarafenLogger.LogError("Received Ad Unit payload for Placement that did not exist in either queue.");
				}
			}
			else
			{
				QuarafenLogger.LogError("Unexpected placement type: " + info.placementType);
			}
		}

		/// <summary>
		/// 3D placements are looked up before interstitial ones; an ID found in neither map is
		/// ignored.
		/// </summary>
		public static void TryDeactivatePlacement(string placementId)
		{
			if (Instance.sceneObject3dPlacementsByPlacementId.ContainsKey(placementId))
			{
				Instance.sceneObject3dPlacementsByPlacementId[placementId].Deactivate();
			}
			else if (Instance.sceneInterstitialPlacementsByPlacementId.ContainsKey(placementId))
			{
				Instance.sceneInterstitialPlacementsByPlacementId[placementId].Deactivate();
			}
		}

		public static void CreatePersistentVideoPlayer(InterstitialAdUnit adUnit, string sourceUrl)
		{
			// Only one shared video player exists; an existing one is destroyed before its
			// replacement is created.
			if(Instance.activeVideoPlayer != null)
			{
				QuarafenLogger.LogException("Video player already existed, replacing...");
				UnityEngine.Object.Destroy(Instance.activeVideoPlayer.gameObject);
			}

			GameObject videoPlayerGo = new GameObject();
			videoPlayerGo.name = "VideoPlayer";

			// Added before the VideoPlayer so the video's audio has a source on the same object.
			videoPlayerGo.AddComponent<AudioSource>();

			VideoPlayer vp = videoPlayerGo.AddComponent<VideoPlayer>();
			Instance.activeVideoPlayer = vp;

			// Parenting under the persistent object keeps the player alive through the scene
			// change to the player scene.
			videoPlayerGo.transform.SetParent(Instance.scenePersistentGo.transform);
			videoPlayerGo.transform.localPosition = Vector3.zero;
			videoPlayerGo.transform.localScale = Vector3.one;

			vp.source = VideoSource.Url;
			// URL source with playOnAwake off means nothing plays until the player scene starts
			// it; Prepare only buffers the stream.
			vp.playOnAwake = false;

			vp.url = sourceUrl;

			// When preparation finishes, the unit moves from its queue slot to its own placement,
			// which is the streaming counterpart of a completed download.
			vp.prepareCompleted += delegate (VideoPlayer source)
			{
				TransferAdUnitFromQueueToPlacement(adUnit.Placement, (InterstitialPlacement)adUnit.Placement.hierarchyPlacement, adUnit);
			};

			vp.Prepare();
		}

		public static void DisposeVideoPlayer()
		{
			if (Instance.activeVideoPlayer == null)
			{
				QuarafenLogger.LogInfo("Attempted to dispose video player, but none existed.");
				return;
			}

			// The reference is cleared so later checks, such as in CreatePersistentVideoPlayer,
			// see no player.
			UnityEngine.Object.Destroy(Instance.activeVideoPlayer.gameObject);
			Instance.activeVideoPlayer = null;
		}

		// ----- PRIVATE METHODS ----- \\

        private void AddPersistentSceneObjects()
        {
            // Must run before any video player is created, because new players are parented to
            // this object.
            scenePersistentGo = new GameObject("QuarafenSingleton");
            scenePersistentGo.AddComponent<QuarafenPlatform>();
            scenePersistentGo.AddComponent<RemoteConnectionManager>();
            scenePersistentGo.AddComponent<VideoLoadManager>();

            // Hidden from the hierarchy and kept across scene loads, so its components live for
            // the whole session.
            scenePersistentGo.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(scenePersistentGo);
        }

		private bool AreMissingFields()
		{
			// Only empty strings count as missing. For example, an empty appId with a set apiKey
			// logs "The Quarafen field appId was not specified."; if both are empty it logs
			// "fields appId and apiKey were".
			if(_appId == string.Empty || _apiKey == string.Empty)
			{
				bool badAppId = _appId == string.Empty;
				bool badApiKey = _apiKey == string.Empty;

				string finalAppId = badAppId ? "appId" : string.Empty;
				string space = badAppId && badApiKey ? " and " : string.Empty;
				string finalApiKey = badApiKey ? "apiKey" : string.Empty;
				string finalStr = finalAppId + space + finalApiKey;

				string singular = badAppId && badApiKey ? "fields" : "field";
				string verb = badAppId && badApiKey ? "were" : "was";

				QuarafenLogger.LogWarning(string.Format("The Quarafen {0} {1} {2} not specified. Please retrieve this information from the developer portal and specify it in Quarafen -> QuarafenManager.", singular, finalStr, verb));
				return true;
			}

			return false;
		}

		public void Initialize()
		{
			// Runs once per session; any state other than Uninitialized means it has already run.
			if(_currentState != AdManagerState.Uninitialized)
			{
				QuarafenLogger.LogWarning(string.Format("AdManager state has already been set to {0}. Initialization aborted.", _currentState));
				return;
			}

			SetState(AdManagerState.AcquiringUserSettings);
			AddPersistentSceneObjects(); //Want all our objects inside the context (gameObject) of our class

			// Startup continues only after the connection manager reports app data, which
			// HandleAppDataLoaded receives.
			RemoteConnectionManager.Instance.AppDataLoaded += HandleAppDataLoaded;
		}

		private void HandleAppDataLoaded(string apiKey, string appId, InternalStreamMode streamMode)
		{
			// Unsubscribes first, so startup below runs at most once even if the event fires
			// again.
			RemoteConnectionManager.Instance.AppDataLoaded -= HandleAppDataLoaded;
			_apiKey = apiKey;
			_appId = appId;
			_streamMode = streamMode;

			// Missing credentials stop startup here, and the state stays at AcquiringUserSettings.
			if (AreMissingFields())
			{
				return;
			}

			// File cache setup clears earlier cached ads before any new download is written.
			FileManager.Initialize();

			PlatformServices.Initialize();

			// Each scene load resets the scene placement maps; this delegate is never removed.
			SceneManager.sceneLoaded += delegate(Scene scene, LoadSceneMode mode) 
			{ 
				HandleSceneLoaded(); 
			};

			// If the platform cannot supply an advertising ID, the connection manager starts
			// without one and the configuration request is sent at once; otherwise both happen in
			// HandleAdvertisingCallback.
			bool fetchingId = Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingCallback);
			if (!fetchingId)
			{
				QuarafenLogger.LogInfo("Advertising ID not provided for platform");
				RemoteConnectionManager.Initialize(null);
				SetState(AdManagerState.AcquiringConfigurationData);
			}
		}

		private void HandleAdvertisingCallback(string advertisingId, bool trackingEnabled, string error)
		{
			// An error from the ID lookup is fatal: the state moves to FatalError, which ends all
			// connections, and no configuration request is sent.
			if (!string.IsNullOrEmpty(error))
			{
				QuarafenLogger.LogError("Error while retrieving advertising ID: " + error);
				SetState(AdManagerState.FatalError);
				return;
			}

			RemoteConnectionManager.Initialize(advertisingId);
			SetState(AdManagerState.AcquiringConfigurationData);
		}

		/// <summary>
		/// 3D placements are checked before interstitial ones; an ID not registered in the current
		/// scene is ignored.
		/// </summary>
		public static void HandlePlacementUpdate(string placementId, bool isSandbox)
		{
			if(Instance.sceneObject3dPlacementsByPlacementId.ContainsKey(placementId))
			{
				Instance.sceneObject3dPlacementsByPlacementId[placementId].UpdatePlacement(isSandbox);
			}
			else if(Instance.sceneInterstitialPlacementsByPlacementId.ContainsKey(placementId))
			{
				Instance.sceneInterstitialPlacementsByPlacementId[placementId].UpdatePlacement(isSandbox);
			}
		}

		private void HandleSceneLoaded()
		{
			QuarafenLogger.LogDeveloper("Scene load detected");

			// New dictionaries replace the old ones, so placements from the previous scene are
			// dropped while ad unit queues are kept.
			Instance.sceneInterstitialPlacementsByPlacementId = new Dictionary<string, PlacementAccessor>();
			Instance.sceneObject3dPlacementsByPlacementId = new Dictionary<string, PlacementAccessor>();
		}

		internal void OnApplicationPause(bool pauseStatus)
		{
			// Pause and resume are reported only after the manager reaches Validated, the state
			// that reported the session start.
			if (currentState == AdManagerState.Validated)
			{
				if (pauseStatus)
				{
					RemoteConnectionManager.SubmitRemoteEvent(new PauseSessionEvent(Time.unscaledTime));
				}
				else
				{
					RemoteConnectionManager.SubmitRemoteEvent(new ResumeSessionEvent(Time.unscaledTime));
				}
			}
		}

		internal void OnApplicationQuit()
		{
			// The session end is reported only if the session start was reported, meaning the
			// state is Validated.
			if (currentState == AdManagerState.Validated)
			{
				RemoteConnectionManager.SubmitRemoteEvent(new EndSessionEvent(Time.unscaledTime));
			}
		}

		/// <summary>
		/// Represents the different states the Quarafen Ad Manager may be in.
		/// </summary>
		public enum AdManagerState : int
		{
			/// <summary>
			/// The AdManager is unintialized.
			/// </summary>
			Uninitialized = 0,
			/// <summary>
			/// Performing actions to get player user data.
			/// </summary>
			AcquiringUserSettings = 1,
			/// <summary>
			/// Performing actions to get data related to the app and its associated ads.
			/// </summary>
			AcquiringConfigurationData = 2,
			/// <summary>
			/// The Ad Manager is fully initialized.
			/// </summary>
			Validated = 3,
			/// <summary>
			/// A fatal error has occurred in the Ad Manager.
			/// </summary>
			FatalError = 4
		}
	}
}
