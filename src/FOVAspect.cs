/*
 * Switches to the iPad field of view when the screen's width-to-height ratio is below
 * minimumRatio.
 */
using UnityEngine;

public class FOVAspect : MonoBehaviour
{
	public float minimumRatio = 1.34f;
	public float iPadFieldOfView;

	void Awake () {
		if((float) Screen.width / (float) Screen.height < minimumRatio) {
			// it's probably an iPad
			camera.fieldOfView = iPadFieldOfView;
		}
	}
}
