/*
 * Sends this object's magnet point to the camera target while something is inside the trigger, and
 * Vector3.zero when it leaves; DontRequireReceiver lets a target without SetMagnetPoint ignore it.
 */
using UnityEngine;

public class CameraMagnet : MonoBehaviour {

    public GameObject cameraTarget;
    public Transform magnetPoint;
	// Use this for initialization
	void Start () {
	    // default to the main camera
        if (cameraTarget == null) {
            cameraTarget = GameObject.FindWithTag("MainCamera");
        }
	}
	
    void OnTriggerEnter(Collider hit)
    {
        cameraTarget.SendMessage("SetMagnetPoint", magnetPoint.position, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit(Collider hit)
    {
        cameraTarget.SendMessage("SetMagnetPoint", Vector3.zero, SendMessageOptions.DontRequireReceiver);
    }
}
