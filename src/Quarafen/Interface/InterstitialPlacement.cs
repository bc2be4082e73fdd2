using UnityEngine;
using System;
using Quarafen.Interface;
using Quarafen.Internal;
using UnityEngine.SceneManagement;

namespace Quarafen.Interface
{
    /// <summary>
    /// An ad placement which triggers a full-screen interstitial ad, a forced-view video or image slideshow
    /// </summary>
    public class InterstitialPlacement : Placement
    {
        #region Private Fields
        private PlacementAccessor accessor;
        private bool _assetIsReady;
        #endregion

        #region Public Fields
        [NonSerialized]
        public InterstitialAdUnit loadedAdUnit;
        #endregion

        #region Public Properties
        public bool AdUnitIsReady
        {
            get { return _assetIsReady; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Attempts to play an interstitial placement.  Returns true if the transition to player is successfully initiated
        /// or false if it fails (possibly because there is no ad content available yet).
        /// </summary>
        /// <param name="returningSceneName">The name of the scene to return to after the ad unit has been played</param>
        public bool TryPlayInterstitial(string returningSceneName = "")
        {  
            QuarafenLogger.LogInfo("Attempting to play interstitial.");
            if (!isSandbox.HasValue) {
                QuarafenLogger.LogError("TryPlayInterstitial() was called before the placement finished initialization; insufficient time was given for the placement to acquire the ad unit. Please wait a reasonable amount of time for the ad content to be preloaded. You may subscribe to AssetReady on this component to be notified once the ad unit is ready.");
                return false;
            }
            if (SceneManager.GetActiveScene().name == "QuarafenPlayer")
            {
                QuarafenLogger.LogException("Invalid operation: TryPlayInterstitial called while player scene was active.");
                return false;
            }

            string returnScene = returningSceneName == string.Empty ? SceneManager.GetActiveScene().name : returningSceneName;

            // The reason this is here is that the call to play an ad can happen on
            // the same frame as the start function, taking away our chance to use
            // the 'loadedAdUnit' in the coroutine
            InterstitialAdUnit intAdUnit = loadedAdUnit == null ? AdManager.Instance.InterstitialAdUnitQueuesByPlacementId[placementId] : loadedAdUnit;

            RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(accessor, intAdUnit));

            return AdManager.Instance.TryLoadPlayerScene(placementId, loadedAdUnit, returnScene);
            
        }

        [Obsolete("Use TryPlayInterstitial(string) instead")]
        public void PlayVideo(string returningSceneName = "")
        {
            TryPlayInterstitial(returningSceneName);
        }

        public void EnqueueAdUnit()
        {
            AdManager.TryEnqueueInterstitialAdUnit(accessor);
        }
        #endregion

        #region Implemented abstract members of Placement
        protected override void FinishInitialization()
        {
            QuarafenLogger.LogDeveloper("Interstitial placement finishing initialization");
            accessor = ToAccessor();
            AdManager.RegisterInterstitialPlacement(accessor);
        }

        protected override void HandleAdUnitReady(AdUnit adUnit)
        {
            _assetIsReady = true;
            OnAssetReady();
        }
        #endregion


    }
}
