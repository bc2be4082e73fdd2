/*
 * A gaze-driven call-to-action button. OnLookAt starts a timer, and Update fills the button by
 * sliding its texture offset. After ACTIVATION_WAIT seconds of unbroken looking, Activate reports
 * the click, hides the CTA object and shows the notification at the button's position. OnLookAway
 * cancels the timer and empties the fill. Initialize must supply the CTA object and ad unit before
 * an activation can complete.
 */
using Quarafen.Internal;
using UnityEngine;

namespace Quarafen.Internal {
	public class CtaButton : MonoBehaviour {
		public MeshRenderer fillRenderer;
		public CtaNotification notification;

		private GameObject ctaGo;
		private InterstitialAdUnit adUnit;

		private const float FILL_OFFSET_MAX = 0.6f;
		private const float ACTIVATION_WAIT = 1.5f;
		private float activationTimer = 0f;
		private bool activationInProgress = false;

		void Start() {
			fillRenderer.material.mainTextureOffset = Vector2.zero;
		}

		void Update() {
			if (activationInProgress) {
				activationTimer += Time.deltaTime;
				// The horizontal offset grows linearly from 0 to FILL_OFFSET_MAX, and the vertical
				// offset is kept. For example, at 0.75 s it is 0.75 / 1.5 * 0.6 = 0.3.
				fillRenderer.material.mainTextureOffset = new Vector2(activationTimer / ACTIVATION_WAIT * FILL_OFFSET_MAX, fillRenderer.material.mainTextureOffset.y);
				if (activationTimer >= ACTIVATION_WAIT) {
					activationInProgress = false;
					Activate();
				}
			}
		}

		public void Initialize(GameObject ctaGo, InterstitialAdUnit adUnit) {
			this.ctaGo = ctaGo;
			this.adUnit = adUnit;
		}

		/**
		 * Handles reticle looking at this object
		 */ 
		public void OnLookAt() {
			activationTimer = 0f;
			activationInProgress = true;
		}

		/**
		 * Handles reticle look away from this object
		 */
		public void OnLookAway() {
			activationInProgress = false;
			fillRenderer.material.mainTextureOffset = Vector2.zero;
		}

		/**
		 * Handles CTA button activiation 
		 */ 
		private void Activate() {
			// Every activation posts a call-to-action event, and VAST ads also have their click
			// tracking URLs requested.
			RemoteConnectionManager.SubmitRemoteEvent(new CallToActionEvent(adUnit.info));
			if (adUnit.info.isVast) {
				RemoteConnectionManager.SubmitVastEvent(new VastClickTrackingEvent(adUnit.info.vastAdData));
			}

			PlatformServices.SendNotification(adUnit.ctaTitle, adUnit.ctaDescription, adUnit.ctaUrl);

			ctaGo.SetActive(false);
			notification.Activate(transform.position);
		}
	}
}
