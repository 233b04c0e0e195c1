using UnityEngine;

/// <summary>
/// Keeps the camera at the depth (z) it started at, whatever else moves it. Disabled while another
/// script (IntroCameraMotion) needs to move the camera in depth.
/// </summary>
public class CameraKeepZ : MonoBehaviour {
	private float z;

	void Awake() {
		z = transform.position.z;
	}

	void LateUpdate() {
		Vector3 position = transform.position;
		position.z = z;
		transform.position = position;
	}
}
