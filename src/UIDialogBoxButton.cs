/*
 * Forwards a click to dialogBox as Cancel or Accept(acceptValue), once ClickFocusManager accepts
 * it.
 */
using UnityEngine;

#region Using NGUI

#endregion

public class UIDialogBoxButton : MonoBehaviour
{
	public enum Action
	{
		Accept,
		Cancel,
	}
	
	public UIDialogBox dialogBox = null;
	public Action	action = Action.Accept;
	public int						acceptValue = 0;

	public void OnClick()
	{
		// A refused proposal ignores the click entirely, and a null dialogBox also does nothing.
		if(!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
		{
			return;
		}

		if (dialogBox != null)
		{
			if (action == Action.Cancel)
			{
				dialogBox.Cancel();
			}
			else if (action == Action.Accept)
			{
				dialogBox.Accept(acceptValue);
			}			
		}
	}	
}
