/*
 * Confirmation box with an extra label showing caller-supplied amount text.
 */
using UnityEngine;

#region Using NGUI

#endregion

public class UIDailyRewardConfirmationBox : UIConfirmationBox 
{
	public UILabel amountLabel;

	public void SetAmountLabel(string amountText)
	{
		amountLabel.text = amountText;
	}
}
