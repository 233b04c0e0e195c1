/*
 * On focus, asks the world's registered FocusUIBridge to pass focus over to the UI.
 */
using UnityEngine;

public class LevelSelectFocusOnUI : Focusable {
	#region implemented abstract members of Focusable
	public override void Focus (Focusable.Direction fromDirection)
	{
		base.Focus (fromDirection);
		LevelSelectWorld world = Singleton<LevelSelectManager>.Instance.CurrentWorld;
		world.FocusUIBridge.SelectUI();
	}
	#endregion
}
