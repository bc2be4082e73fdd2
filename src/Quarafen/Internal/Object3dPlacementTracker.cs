using System;
using System.Linq;
using UnityEngine;

namespace Quarafen.Internal
{
	public class Object3dPlacementTracker : MonoBehaviour
	{
		protected Object3dAdUnit trackedAdUnit;
		private PlacementAccessor placement;
		private bool isReady = false;
		private float timeInView = 0f;
		private float timeInGaze = 0f;
		private Renderer[] renderers;
		private bool applicationIsQuitting = false;
		private bool hasBeenRequested = false;
		private bool hasBeenImpressed = false;

		private GameObject unfilledTrigger;
		private Collider unfilledCollider;
		private Collider trackerCollider;
		private Camera sceneCamera;

		private bool wasLastVisible = false;
		private bool wasLastGazed = false;

		// this defines a limit on when to start tracking gaze,
		// so gaze is not tracked on clips that are really small
		private float unfilledMaxDistance;
		private float adUnitMaxDistance;

		private Transform contentContainer;

		public void Initialize(PlacementAccessor placement, Transform contentContainer, Camera sceneCamera)
		{
			this.sceneCamera = sceneCamera;
			this.placement = placement;
			this.contentContainer = contentContainer;

			unfilledTrigger = new GameObject("UnfilledTrigger");
			unfilledTrigger.layer = AdManager.QuarafenLayer;
			unfilledTrigger.transform.SetParent(contentContainer);
			// zero out transform
			unfilledTrigger.transform.localPosition = Vector3.zero;
			unfilledTrigger.transform.localScale = Vector3.one;
			unfilledTrigger.transform.localRotation = Quaternion.Euler(Vector3.zero);

			unfilledCollider = unfilledTrigger.AddComponent<BoxCollider>();
			unfilledCollider.isTrigger = true;

			float unfilledDiameter = Mathf.Max(unfilledCollider.bounds.size.x, unfilledCollider.bounds.size.y);
			unfilledMaxDistance = GetMaxDistance(RemoteConnectionManager.gazeMinSize, unfilledDiameter);

			isReady = true;
		}

		public void StartTrackingAdUnit(Object3dAdUnit adUnit, Renderer[] renderers, Collider trackerCollider)
		{
			this.trackedAdUnit = adUnit;
			this.renderers = renderers;
			this.trackerCollider = trackerCollider;

			wasLastVisible = false;
			wasLastGazed = false;
			timeInGaze = 0f;
			timeInView = 0f;

			float largestRendererDiameter = 0;
			foreach (Renderer r in renderers)
			{
				float rendererDiameter = Mathf.Max(r.bounds.size.x, r.bounds.size.y);
				rendererDiameter = Mathf.Max(rendererDiameter, r.bounds.size.z);
				if (rendererDiameter > largestRendererDiameter)
				{
					largestRendererDiameter = rendererDiameter;
				}
			}

			adUnitMaxDistance = GetMaxDistance(RemoteConnectionManager.gazeMinSize, largestRendererDiameter);

			unfilledTrigger.SetActive(false);
		}

		public void EndTrackingAdUnit()
		{
			trackedAdUnit = null;
			trackerCollider = null;
			renderers = null;

			unfilledTrigger.SetActive(true);

			wasLastVisible = false;
			wasLastGazed = false;
			timeInGaze = 0f;
			timeInView = 0f;

			hasBeenRequested = false;
			hasBeenImpressed = false;
		}
		
		void OnDestroy()
		{
			if (applicationIsQuitting || trackedAdUnit == null) return;
			
			if (wasLastVisible)
			{
				RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(trackedAdUnit.info, timeInView));
			}
			
			if (wasLastGazed)
			{
				RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(trackedAdUnit.info, timeInGaze));
			}
			
		}

		void OnApplicationQuit()
		{
			if (trackedAdUnit == null) return;

			applicationIsQuitting = true;
			
			if (wasLastVisible)
			{
				RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(trackedAdUnit.info, timeInView));
			}
			
			if (wasLastGazed)
			{
				RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(trackedAdUnit.info, timeInGaze));
			}
		}

		void Update()
		{
			if (!isReady || !contentContainer.gameObject.activeInHierarchy)
				return;

			if (trackedAdUnit == null)
			{
				// if no ad unit, do things to track content gaze for requests
				bool isGazed = IsGazed(false, unfilledMaxDistance, unfilledCollider);
				if (isGazed && !wasLastGazed && !hasBeenRequested)
				{
					hasBeenRequested = true;
					RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(placement));
				}
				wasLastGazed = isGazed;
			}
			else
			{
				// otherwise, do things to track ad unit gaze, visibility for impressions
				bool isVisible = IsVisible();
				if(isVisible)
				{
					if(wasLastVisible)
					{
						timeInView += Time.deltaTime;
					}
					else
					{
						timeInView = 0f;
						RemoteConnectionManager.SubmitRemoteEvent(new EnterViewEvent(trackedAdUnit.info));
					}
				}
				else
				{
					if (wasLastVisible)
					{
						RemoteConnectionManager.SubmitRemoteEvent(new LeaveViewEvent(trackedAdUnit.info, timeInView));
					}
				}
				wasLastVisible = isVisible;
				
				
				bool isGazed = IsGazed(true, adUnitMaxDistance, trackerCollider);
				if(isGazed)
				{
					if(wasLastGazed)
					{
						timeInGaze += Time.deltaTime;
					}
					else
					{
						timeInGaze = 0f;
						// make sure appropriate request/impression events are sent
						if (!hasBeenRequested)
						{
							hasBeenRequested = true;
							RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent(placement));
						}

						if (!hasBeenImpressed)
						{
							hasBeenImpressed = true;
							RemoteConnectionManager.SubmitRemoteEvent(new ImpressionEvent(trackedAdUnit.info));
						}

						RemoteConnectionManager.SubmitRemoteEvent(new EnterGazeEvent(trackedAdUnit.info));
					}
				}
				else
				{
					if (wasLastGazed)
					{
						RemoteConnectionManager.SubmitRemoteEvent(new LeaveGazeEvent(trackedAdUnit.info, timeInGaze));
					}
				}
				wasLastGazed = isGazed;
			}
			
		}

		private bool IsVisible()
		{
			// Ad unit prefab has no renderers. Return false.
			if (renderers.Length == 0){
				return false;
			}

			// Ad unit has at least 1 renderer. Break out of method if we find anything visible.
			foreach (Renderer r in renderers)
			{
				if (r == null)
				{
					// Ad unit renderers can be destroyed during the scene destruction process.
					QuarafenLogger.LogWarning("Ad unit renderer is missing. This is expected if the current scene is being unloaded.");
					isReady = false;
					return false;
				}
				if(r.isVisible)
				{
					return true;
				}
			}

			// All renderers are occulded
			return false;
		}
		
		private bool IsGazed(bool requireVisibility, float maxDistance, Collider target)
		{
			if(requireVisibility && !wasLastVisible)
			{
				return false;
			}

			// check if the position is close enough to the gaze object to record the gaze (to prevent filling the screen with gaze boxes and to prevent recording of ads far away in the scene)
			Transform cameraTransform = sceneCamera.transform;
			Vector3 cameraPosition = cameraTransform.position;
			Vector3 targetTriggerRaycast = target.transform.position - cameraTransform.position;
			float targetDistance = Vector3.Distance(target.transform.position, cameraPosition);
			if (targetDistance > maxDistance)
			{
				return false;
			}

			Vector3 cameraDirection = cameraTransform.forward;
			Vector3 sceneToAdVector = gameObject.transform.position - cameraTransform.position;
			sceneToAdVector = sceneToAdVector.normalized;
			float relativeCameraAngle = Vector3.Dot(cameraDirection, sceneToAdVector);

			if (relativeCameraAngle < RemoteConnectionManager.gazeMinDotProduct) {
				return false;
			}
			// check if there are no colliders between the player and the ad unit
			// DOC: RaycastHit contains information about what was hit by the ray.
			RaycastHit hit;
			// DOC: 从相机位置发送一条射线到AD的位置，距离是两点之间
			if (Physics.Raycast(cameraPosition, targetTriggerRaycast, out hit, targetDistance))
			{
				// check to make sure that the collider being returned is one of the last collidesr on this object, and not another object blocking the collider
				if (hit.collider == target)
				{
					return true;
				}
				
				// another collider on another object is blocking the view
				return false;
			}

			// if the raycast didn't even collide with anything, something is wrong
			QuarafenLogger.LogError("Expected raycast to hit a collider for " + gameObject.name);
			return false;
		}

		private float GetMaxDistance(float pixelSize, float diameter)
		{
			// get the distance of the camera from the object where a pixel on the screen would be 
			// approximately "pixelSize" pixels wide.
			// Math comes from this formula:
			// (pixels to take up) / (look at 1) = (size of the object facing in camera direction) / (distance of object to camera)
			return (diameter * Mathf.Rad2Deg * Screen.height) / (pixelSize * sceneCamera.fieldOfView);
		}
	}
}
