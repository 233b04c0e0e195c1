/*
 * Turns the main camera's shaft mode on when something enters this trigger and off when it leaves,
 * through SetShaftMode messages.
 */
using UnityEngine;

public class CameraShaftTrigger : MonoBehaviour {

    private GameObject cameraTarget;

    // Use this for initialization
	void Start () {
        cameraTarget = GameObject.FindWithTag("MainCamera");
	}
	
    void OnTriggerEnter(Collider hit)
    {
        cameraTarget.SendMessage("SetShaftMode", true);
    }

    void OnTriggerExit(Collider hit)
    {
        cameraTarget.SendMessage("SetShaftMode", false);
    }
}
