/*
 * Base for placement events: copies the accessor's id and type, and the sandbox flag from its
 * scene placement. When the placement is gone or its nullable isSandbox was never set, the problem
 * goes to LogException and sandbox stays false.
 */
namespace Quarafen.Internal
{
    public abstract class PlacementEvent : RemoteEventData
    {
        public string placementId;
        public string placementType;
        public bool sandbox;

        public PlacementEvent(PlacementAccessor placement)
        {
            placementId = placement.PlacementId;
            placementType = placement.PlacementType;

            if (placement.hierarchyPlacement == null)
            {
                QuarafenLogger.LogException("Placement event generated, but placement does not exist in scene.");
            }
            else if (!placement.hierarchyPlacement.isSandbox.HasValue)
            {
                QuarafenLogger.LogException("Placement event generated, but placement never received sandbox state");
            }
            else
            {
                sandbox = placement.hierarchyPlacement.isSandbox.Value;
            }
        }
    }
}
