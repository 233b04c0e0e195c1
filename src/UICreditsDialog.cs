/*
 * Credits dialog whose buttons open links chosen by billing platform or a fixed link.
 */
using UnityEngine;
using Unibill.Impl;

public class UICreditsDialog : UIDialogBox 
{
	public string 						androidMoreGamesString;
	public string 						iosMoreGamesString;
	public string 						amazonMoreGamesString;
	public string 						japaneseLocLink;
	
	public override void Accept (int value)
	{
		// Base Accept is not called, so these buttons do not hide the dialog. Value 1 opens a link
		// only on GooglePlay or Amazon billing, and value 2 opens a link except on TV.
		if (value == 1)
		{
			// more games (opens appropriately based on deploy mode)
			if (Unibiller.BillingPlatform == BillingPlatform.GooglePlay)			
			{
				PlatformTools.Instance.OpenURL(androidMoreGamesString);
			}
			else if (Unibiller.BillingPlatform == BillingPlatform.AmazonAppstore)
			{
				PlatformTools.Instance.OpenURL(amazonMoreGamesString);
			}

		}
		else if (value == 2)
		{
			// OpenURL is a device function!!!
			if(!PlatformTools.Instance.IsTV())
				PlatformTools.Instance.OpenURL(japaneseLocLink);
		}
	}
}
