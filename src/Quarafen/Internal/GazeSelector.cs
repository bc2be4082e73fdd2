/*
 * Each frame casts a ray along this object's forward direction and tracks which collider it hits.
 * When the hit object changes, a CtaButton on the new object gets OnLookAt, and the previous
 * button gets OnLookAway when the ray moves off it or hits nothing. Looking steadily at one object
 * never restarts its timer.
 */
using UnityEngine;
using Quarafen.Internal;

namespace Quarafen.Internal {
	public class GazeSelector : MonoBehaviour {
		private GameObject currentlySelectedGo;
		private CtaButton currentlySelectedButton;

		void Update () {
			GameObject previousGo = currentlySelectedGo;
			CtaButton previousButton = currentlySelectedButton;

			RaycastHit hit;
			if (Physics.Raycast(transform.position, transform.forward, out hit)) {
				currentlySelectedGo = hit.collider.gameObject;
				if (currentlySelectedGo != previousGo) {
					currentlySelectedButton = hit.collider.gameObject.GetComponent<CtaButton>();
					if (currentlySelectedButton != null) currentlySelectedButton.OnLookAt();
				}
			} else {
				currentlySelectedGo = null;
				currentlySelectedButton = null;
			}

			if (previousButton != null && previousGo != currentlySelectedGo) {
				previousButton.OnLookAway();
			}
		}
	}
}
