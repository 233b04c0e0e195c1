using UnityEngine;

/// <summary>
/// Holds an iPad field of view, but Awake is empty so nothing reads it.
/// </summary>
public class LargeScreenCameraAdjust : MonoBehaviour {
	
	public float iPadFieldOfView;
	
	
	// Use this for initialization
	void Awake () {

	}	
}
