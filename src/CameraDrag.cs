using UnityEngine;

/// <summary>
/// The level-select map's view: this object is moved so the chosen spot comes to the centre, and
/// scaled by ZoomLevel to zoom.
/// </summary>
public class CameraDrag : MonoBehaviour {
	public float zoomLevel = 1f;

	/// <summary>
	/// How far the view is zoomed in; 2 shows the map at twice its size. Setting it scales this
	/// object.
	/// </summary>
	public float ZoomLevel {
		get { return zoomLevel; }
		set {
			zoomLevel = value;
			transform.localScale = Vector3.one * zoomLevel;
		}
	}

	public void MoveTo(Vector3 position) {
		transform.position = position;
	}
}
