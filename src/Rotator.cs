/*
 * Turns this object about the world vertical axis to follow the main camera's horizontal heading.
 * Start applies the heading at once by rotating around the world origin, and Update eases toward
 * it.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	private const float SLERP_CONSTANT = 4f;

	void Start() {
		var fwd = new Vector3(Camera.main.transform.forward.x, 0f, Camera.main.transform.forward.z);
		var angle = Mathf.Atan2(fwd.x, fwd.z);
		transform.RotateAround(Vector3.zero, Vector3.up, angle * Mathf.Rad2Deg);
	}

	void Update () {
		var fwd = new Vector3(Camera.main.transform.forward.x, 0f, Camera.main.transform.forward.z);
		// Atan2(x, z) measures the heading from +Z, so a forward of (1, 0, 0) gives 90 degrees.
		var angle = Mathf.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg;
		var targetRotation = Quaternion.AngleAxis(angle, Vector3.up);
		// The slerp factor is 4 * deltaTime, about 0.067 per frame at 60 fps.
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * SLERP_CONSTANT);
	}
}
