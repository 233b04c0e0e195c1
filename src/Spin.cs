using UnityEngine;

/// <summary>
/// Turns this object every frame by rotationSpeed degrees per second about its own axes, while
/// enabled.
/// </summary>
public class Spin : MonoBehaviour {
	public Vector3 rotationSpeed = new Vector3(0f, 90f, 0f);

	void Update() {
		transform.Rotate(rotationSpeed * Time.deltaTime);
	}
}
