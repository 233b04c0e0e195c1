/*
 * Lets other code call Shake to pass this object's public magnitude and jitter duration to the
 * main camera's SetShake.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {

    public float shakeMagnitude;
    public float shakeJitterDuration;

    private FollowCameraScript gameCamera;

	void Start () {
        GameObject camera = GameObject.FindWithTag("MainCamera");
        gameCamera = camera.GetComponent<FollowCameraScript>();
	}
	
    public void Shake()
    {
        gameCamera.SetShake(shakeMagnitude, shakeJitterDuration);
    }
}
