/*
 * Turns a Back press, or a Pause press when respondToPauseKey is set, into a message on this
 * GameObject; the default "OnClick" makes it act like a button click.
 */
using UnityEngine;

public class RespondToBackKey : MonoBehaviour {

	public UIDialogBox parentDialog;
	public bool respondToPauseKey = false;
	public string messageSent = "OnClick";	
	
	void Update () 
	{
		if (Singleton<InputManager>.Instance.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back))
			||
			(respondToPauseKey && Singleton<InputManager>.Instance.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Pause))) )
		{
			//OK, check for the dialog
			bool found = false;

			// Fires only when the owning dialog is topmost, or, when no owner is set, when no
			// dialog is showing at all.
			if (parentDialog != null && Singleton<WindowManager>.Instance.IsDialogTop(parentDialog))
			{
				found = true;
			}
			else if (parentDialog == null && !Singleton<WindowManager>.Instance.AnyDialogShowing())
			{
				found = true;
			}
			
			if (found)
			{
				SendMessage(messageSent, null, SendMessageOptions.DontRequireReceiver);
			}
			
			
		}
	}
}
