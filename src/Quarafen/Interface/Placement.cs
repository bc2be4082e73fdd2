/*
 * Base for ad placements, which wait to set up until the shared ad manager is validated. Start
 * runs Initialize, which disables the object if it has no placement ID. If the manager is already
 * validated it finishes at once, and otherwise it waits on the manager's StateChanged event. The
 * subclass's FinishInitialization registers with the manager through an accessor that carries this
 * placement's update, ad-ready and deactivate callbacks.
 */
using UnityEngine;
using Quarafen.Interface;
using Quarafen.Internal;

namespace Quarafen.Interface
{
    public abstract class Placement : MonoBehaviour
    {

        #region Public Fields
        public string placementId;
        /// <summary>
        /// Stays null until the manager's first placement update sets it.
        /// </summary>
        public bool? isSandbox;
        #endregion

        #region Events
        public event GenericHandler AssetReady;
        #endregion
        #region Private Methods
        void Start()
        {
            Initialize();
        }

        protected PlacementAccessor ToAccessor()
        {
            return new PlacementAccessor(this, HandlePlacementUpdate, HandleAdUnitReady, DeactivatePlacement);  
        }

        protected virtual void Initialize()
        {
            if(string.IsNullOrEmpty(placementId))
            {
                QuarafenLogger.LogWarning("No placement ID was specificed. Please ensure that your placements all have IDs and try again.");
                gameObject.SetActive(false);
                return;
            }
            gameObject.layer = AdManager.QuarafenLayer;
            // An uninitialized manager is started here and then falls through to subscribe; states
            // other than the three checked also subscribe.
            if (AdManager.Instance.currentState == AdManager.AdManagerState.Uninitialized)
            {
                AdManager.Instance.Initialize();
            }
            else if (AdManager.Instance.currentState == AdManager.AdManagerState.Validated)
            {
                FinishInitialization();
                return;
            }
            else if (AdManager.Instance.currentState == AdManager.AdManagerState.FatalError)
            {
                // Returns without subscribing, so FinishInitialization is never called.
                QuarafenLogger.LogWarning("A Placement has been created, but the AdManager is in a fatal state.");
                return;
            }

            AdManager.Instance.StateChanged += HandleAdManagerStateChange;
        }

        void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this also covers placements
            // that finished setup at once.
            AdManager.Instance.StateChanged -= HandleAdManagerStateChange;
        }

        protected void DeactivatePlacement()
        {
            gameObject.SetActive(false);
        }

        #endregion
        #region Abstract Methods
        protected abstract void FinishInitialization();

        protected abstract void HandleAdUnitReady(AdUnit adUnit);

        protected virtual void HandlePlacementUpdate(bool isSandbox)
        {
            this.isSandbox = isSandbox;
        }
        #endregion

        protected void OnAssetReady()
        {
            if(AssetReady != null)
            {
                AssetReady();
            }
        }

        /// <summary>
        /// Only Validated or FatalError end the wait and unsubscribe; other states keep listening.
        /// </summary>
        private void HandleAdManagerStateChange()
        {
            if (AdManager.Instance.currentState == AdManager.AdManagerState.Validated)
            {
                FinishInitialization();
            }
            else if(AdManager.Instance.currentState == AdManager.AdManagerState.FatalError)
            {
                DeactivatePlacement();
            }
            else
            {
                return;
            }
            AdManager.Instance.StateChanged -= HandleAdManagerStateChange;

        }
    }

}
