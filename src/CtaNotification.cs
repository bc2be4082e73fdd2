/*
 * Plays a one-shot confirmation effect. Activate places and orients the object, starts its sound
 * and particles and shows the first text mesh. Update then raises that text and fades every text
 * mesh until animationTime seconds have passed, and after that the object deactivates itself.
 * Start must run before Activate, because Start fetches the audio and particle components.
 */
using UnityEngine;

public class CtaNotification : MonoBehaviour {
	public float animationTime = 2f;

	private ParticleSystem _particles;
	private AudioSource _audio;
	public TextMesh[] _textMeshes;

	private bool _activated = false;
	private float _elapsedTime = 0f;

	void Start () {
		_particles = gameObject.GetComponent<ParticleSystem>();
		_audio = gameObject.GetComponent<AudioSource>();
	}

	public void Activate(Vector3 position) {
		transform.position = position;
		transform.LookAt(Vector3.up * position.y);
		_audio.Play();
		_particles.Play();
		_textMeshes[0].gameObject.SetActive(true);
		_activated = true;
	}
	
	void Update () {
		if (!_activated) return;

		_elapsedTime += Time.deltaTime;

		if (_elapsedTime < animationTime) {
			for (var i = 0; i < _textMeshes.Length; i++) {
				TextMesh textMesh = _textMeshes[i];
				if (i == 0) {
					textMesh.transform.localPosition = Vector3.Lerp(textMesh.transform.localPosition, Vector3.up * 2f, Time.deltaTime);
				}

				Color newColor = textMesh.color;
				// The alpha falls by a deltaTime fraction each frame, so it decays rather than
				// hitting zero: at 60 fps over 2 s it ends near (1 - 1/60)^120, about 0.13 of its
				// start.
				newColor.a = Mathf.Lerp(newColor.a, 0f, Time.deltaTime);
				textMesh.color = newColor;
			}
		} else {
			gameObject.SetActive(false);
		}
	}
}
