/*
 * Moves an ad unit through a state machine. Initialize submits a data request, subclasses'
 * LoadData then moves on to asset acquisition, and subclasses set Ready or Error when that
 * finishes.
 */
namespace Quarafen.Internal
{
	public abstract class AdUnit
	{
		public enum AdUnitState
		{
			Uninitialized = 0,
			AcquiringData = 1,
			AcquiringAsset = 2,
			Ready = 3,
			Error = 4
		};

		public PlacementAccessor Placement { get; set; }
		public string PlacementId { get { return (Placement != null) ? Placement.PlacementId : null; } }
		
		public AdUnitInfo info;
		public AdUnitState currentState;
		
		protected void Initialize()
		{
			SetState(AdUnitState.AcquiringData);
		}

		protected void SetState(AdUnitState targetState)
		{
			// Setting the current state again returns early, so its data request or asset fetch
			// does not run twice.
			if (targetState == currentState)
				return;

			currentState = targetState;
			switch (targetState)
			{
				case AdUnitState.AcquiringData:
					RemoteConnectionManager.Instance.SubmitAdUnitDataRequest(this);
					break;
				case AdUnitState.AcquiringAsset:
					AcquireAsset();
					break;
				case AdUnitState.Ready:
					HandleReady();
					break;
			}
		}
		
		abstract protected void HandleReady();
		abstract public void LoadData(AdUnitInfo info);
		abstract protected void AcquireAsset();
	}
}
