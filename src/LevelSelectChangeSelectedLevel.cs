/*
 * Bridges focus between the level-select world and the UI. Gaining or losing focus toggles the
 * current world's focused flag, and Awake registers this as the world's FocusUIBridge.
 */
using UnityEngine;

public class LevelSelectChangeSelectedLevel : Focusable {
	
	public Focusable uiFocusTarget;
	
	#region implemented abstract members of Focusable
	
	public override void Focus (Focusable.Direction fromDirection)
	{
		base.Focus (fromDirection);
		LevelSelectWorld world = Singleton<LevelSelectManager>.Instance.CurrentWorld;
		world.SetFocused(true);
	}
	
	public override void Defocus (Focusable.Direction toDirection)
	{
		base.Defocus (toDirection);
		LevelSelectWorld world = Singleton<LevelSelectManager>.Instance.CurrentWorld;
		world.SetFocused(false);
	}
	
	/// <summary>
	/// Hands focus to uiFocusTarget, but only while this bridge holds focus.
	/// </summary>
	public void SelectUI ()
	{	
		if(Focused) {
			Defocus(Focusable.Direction.None);
			uiFocusTarget.Focus(Focusable.Direction.None);
		}
	}
	
	#endregion
	
	void Awake() {
		LevelSelectWorld world = Singleton<LevelSelectManager>.Instance.CurrentWorld;
		world.FocusUIBridge = this;
	}
}
