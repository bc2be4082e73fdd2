/*
 * Fetches a prefab for a 3D object placement. LoadData accepts only Object3d info, and
 * AcquireAsset asks RemoteConnectionManager to download the prefab with LoadPrefab as the
 * callback. A non-null prefab moves the unit to Ready, which notifies the placement.
 */
namespace Quarafen.Internal
{
	using System;
	using UnityEngine;
	
	[Serializable]
	public class Object3dAdUnit : AdUnit
	{
		GameObject _prefab;

		/// <summary>
		/// Unlike the interstitial unit, this one is not registered with AdManager before
		/// Initialize.
		/// </summary>
		public Object3dAdUnit(PlacementAccessor placementAccessor)
		{
			Placement = placementAccessor;
			Initialize();
		}
		
		public GameObject Prefab { get { return _prefab; } }

		public override void LoadData(AdUnitInfo data)
		{
			if(data == null || data.placementType != PlacementType.Object3d)
			{
				QuarafenLogger.LogWarning("Invalid configuration for placement (ID: " + PlacementId + "). Check the placement ID to ensure it matches a 3DObject ID and try again.");
				return;
			}
			
			info = data;

			SetState(AdUnitState.AcquiringAsset);
		}

		protected override void AcquireAsset()
		{
			RemoteConnectionManager.Instance.SubmitPrefabDownload(this, info.resourceUrl, LoadPrefab);
		}

		private void LoadPrefab(GameObject prefab)
		{
			// A null prefab puts the unit in Error and leaves Prefab null.
			if (prefab != null)
			{
				QuarafenLogger.LogInfo("Asset bundle loaded for placement: " + PlacementId);
				_prefab = prefab;
				SetState(AdUnitState.Ready);
			}
			else
			{
				QuarafenLogger.LogError("Acquired asset came back null");
				SetState(AdUnitState.Error);
			}
		}

		protected override void HandleReady() {
			Placement.HandleAdUnitReady(this);
		}
	}
}
