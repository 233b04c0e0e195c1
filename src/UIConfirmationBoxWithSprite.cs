/*
 * Confirmation box that can also show up to two sprites, each hidden when no sprite name is given.
 */
using UnityEngine;

#region Using NGUI

#endregion

public class UIConfirmationBoxWithSprite : UIConfirmationBox 
{
	public UISprite 						armorySprite=null;
	public UISprite 						atlasSprite=null;
	System.Action<int> acceptDelegate;

	public void SetUpSprite(string atlasSpriteName, string armorySpriteName)
	{
		if(atlasSpriteName == null || atlasSpriteName == string.Empty)
		{
			atlasSprite.enabled = false;
		}
		else
		{
			// The sprite's size before the name change is passed to Utils.FitSprite together with
			// the new sprite.
			int initWidth = atlasSprite.width;
			int initHeight = atlasSprite.height;
			atlasSprite.spriteName = atlasSpriteName;
			Utils.FitSprite(atlasSprite, initWidth, initHeight);
			
			atlasSprite.enabled = true;
		}

		if(armorySpriteName == null || armorySpriteName == string.Empty)
		{
			armorySprite.enabled = false;
		}
		else
		{
			int initWidth = armorySprite.width;
			int initHeight = armorySprite.height;
			armorySprite.spriteName = armorySpriteName;

			Utils.FitSprite(armorySprite, initWidth, initHeight);
			armorySprite.enabled = true;
		}
	}
	

}
