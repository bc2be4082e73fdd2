/*
 * Wraps a scene Placement with its id, a type string and three callbacks given by the creator, and
 * is what PlacementEvent reads its fields from. Each public method forwards to its callback only
 * while hierarchyPlacement is non-null, so setting that field to null turns them into no-ops while
 * PlacementId stays readable.
 */
using Quarafen.Interface;

namespace Quarafen.Internal
{
    public class PlacementAccessor
    {
        private string _placementId;
        private string _placementType;
        public Placement hierarchyPlacement;
        private PlacementUpdateHandler handlePlacementUpdate;
        private AdUnitReadyHandler handleAdUnitReady;
        private GenericHandler deactivatePlacement;

        public PlacementAccessor(Placement placement, PlacementUpdateHandler validationHandler, AdUnitReadyHandler readyHandler, GenericHandler deactivationHandler)
        {
            // Copied once, so PlacementId survives hierarchyPlacement being cleared.
            _placementId = placement.placementId;
            hierarchyPlacement = placement;
            handlePlacementUpdate = validationHandler;
            handleAdUnitReady = readyHandler;
            deactivatePlacement = deactivationHandler;

            // Chosen by runtime type: an InterstitialPlacement gives "interstitial", an
            // Object3dPlacement gives "object3d", and any other kind leaves PlacementType null.
            if (placement is InterstitialPlacement)
            {
                _placementType = "interstitial";
            } else if (placement is Object3dPlacement)
            {
                _placementType = "object3d";
            }
        }

        public string PlacementId
        {
            get
            {
                return _placementId;
            }
        }

        public string PlacementType
        {
            get
            {
                return _placementType;
            }
        }

        public void UpdatePlacement(bool isSandbox)
        {
            if (hierarchyPlacement != null)
            {
                handlePlacementUpdate(isSandbox);
            }
        }

        public void HandleAdUnitReady(AdUnit adUnit)
        {
            if (hierarchyPlacement != null)
            {
                handleAdUnitReady(adUnit);
            }
        }

        public void Deactivate()
        {
            if (hierarchyPlacement != null)
            {
                deactivatePlacement();
            }
        }
    }
}
