using UnityEngine;

/// <summary>
/// Trigger volume that sends AddAttachmentPoint and RemoveAttachmentPoint to objects inside, so
/// they are pulled toward magnetPoint.
/// </summary>
public class Magnet : MonoBehaviour {
	/******************************************************************************
  * attributes
  ******************************************************************************/
	public Transform magnetPoint;
	public GameObject magnetParent;
	public bool defaultOn = true;
	
	private bool on = true;
	private bool justChanged;
	private bool changedBeforeStep;
	
	/******************************************************************************
  * Make sure these are in a good initial state
  ******************************************************************************/
	void Start() {
		on = defaultOn;
		justChanged = false;
		// Sends the starting state through SetOnOff, which also sets justChanged.
		magnetParent.BroadcastMessage("SetOnOff", on, SendMessageOptions.DontRequireReceiver);
	}
	
	/******************************************************************************
  * Update
  ******************************************************************************/
	void Update() {
		
	}
	
	void FixedUpdate() {
		// A change already made before the last physics step was sent to every collider staying inside
		if (changedBeforeStep) {
			justChanged = false;
		}
		changedBeforeStep = justChanged;
	}
	
	/******************************************************************************
  * Manage the list of things being attracted
  ******************************************************************************/
	void OnTriggerEnter(Collider other) {
		// If magnet is on, make manager be attracted towards this magnet point 
		if (on) {
			other.SendMessage("AddAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(on) { // Don't send exit if left the volume after toggling off, or we'll forget how many were in the volume
			other.SendMessage("RemoveAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/******************************************************************************
  * Be able to be toggled
  ******************************************************************************/
	void OnTriggerStay(Collider other) {
		// If just changed on/off and magnet still inside volume, account for change
		if (justChanged) {
			if (on) {
				other.SendMessage("AddAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
			} else {
				other.SendMessage ("RemoveAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void ToggleOnOff() {
		SetOnOff(!on);
	}

	void SetOnOff(bool onOff) {
		on = onOff;
		justChanged = true;
	}
}
