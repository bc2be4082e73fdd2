using UnityEngine;
using Quarafen.Internal;

namespace Quarafen.Internal {
	public class GazeSelector : MonoBehaviour {
		private GameObject currentlySelectedGo;
		private CtaButton currentlySelectedButton;

		void Update () {
			GameObject temp = currentlySelectedGo;
			CtaButton otherTemp = currentlySelectedButton;

			RaycastHit hit;
			if (Physics.Raycast(transform.position, transform.forward, out hit)) {
				currentlySelectedGo = hit.collider.gameObject;
				if (currentlySelectedGo != temp) {
					currentlySelectedButton = hit.collider.gameObject.GetComponent<CtaButton>();
					if (currentlySelectedButton != null) currentlySelectedButton.OnLookAt();
				}
			} else {
				currentlySelectedGo = null;
				currentlySelectedButton = null;
			}

			if (otherTemp != null && temp != currentlySelectedGo) {
				otherTemp.OnLookAway();
			}
		}
	}
}
