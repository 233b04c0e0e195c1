/*
 * Confirmation dialog with one or two buttons and an optional title. It reports the chosen
 * button's value to a caller callback when it closes.
 */
using UnityEngine;

#region Using NGUI

#endregion

public class UIConfirmationBox : UIDialogBox 
{
	public UILabel descriptionLabel			= null;
	public UILabel acceptLabel				= null;
	public UILabel accept2Label				= null;
	public UILabel titleLabel				= null;
	public GameObject acceptButton1			= null;	
	public GameObject acceptButton2			= null;	
	public GameObject title					= null;	
	private System.Action<int> acceptDelegate;

	// The value each button closes the box with: the first button gives YES.
	public enum Result { YES, NO }

	/// <summary>
	/// A null or empty second-button text hides that button, and a null or empty title hides the
	/// title object. All other texts go through Localization.
	/// </summary>
	public void SetUp(string descriptText, string acceptText, string acceptText2, string titleText, System.Action<int> acceptCallback)
	{
		acceptLabel.text = Localization.Localize(acceptText);
		acceptButton1.SetActive(true);
		if(acceptText2 == null || acceptText2 == string.Empty)
		{
			acceptButton2.SetActive(false);
		}
		else
		{
			accept2Label.text = Localization.Localize(acceptText2);
			acceptButton2.SetActive(true);
		}

		if(titleText == null || titleText == string.Empty)
		{
			title.SetActive(false);
		}
		else
		{
			title.SetActive(true);
			titleLabel.text = Localization.Localize(titleText);	
		}

		descriptionLabel.text = Localization.Localize(descriptText);
		acceptDelegate = acceptCallback;
	}

	/// <summary>
	/// The base Close calls this only with an accept value of 0 or more, so Cancel, which sets −1,
	/// never reaches the callback.
	/// </summary>
	protected override void CloseWithValue(int value)
	{
		base.CloseWithValue(value);

		if (acceptDelegate != null)
		{
			acceptDelegate(value);
		}
	}

	/// <summary>
	/// With two buttons, a close request picks the second button's value 1; with one button it
	/// picks 0.
	/// </summary>
	void CloseRequested()
	{
		if (acceptButton2.activeInHierarchy)
		{
			Accept(1);
		}
		else
		{
			Accept(0);
		}
	}
	

}
