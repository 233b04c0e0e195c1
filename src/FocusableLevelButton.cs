/*
 * Focus element tied to the LevelSelectParams on the same object. Focusing selects that level in
 * the current world when it is selectable; otherwise focus passes on to backupUIFocus.
 */
using UnityEngine;

public class FocusableLevelButton : Focusable {
	private LevelSelectParams param;
	
	public LevelSelectFocusOnUI backupUIFocus;

	/// <summary>
	/// This accepts focus whenever backupUIFocus is assigned, even for a level that cannot be
	/// selected. For example, a locked level with a backup set accepts focus, then Focus hands it
	/// straight to the backup.
	/// </summary>
	public override bool CanAcceptFocus () {
		bool acceptFocus = false;
		
		bool canSelectLevel = false;
		if (param) {
			LevelSelectWorld level = Singleton<LevelSelectManager>.Instance.CurrentWorld;
			canSelectLevel = level.CanSelectLevel(param.LevelName);
		}
		if (backupUIFocus || canSelectLevel) {
			acceptFocus = true;
		}
		
		return acceptFocus;
	}
	
	public override void Focus( Focusable.Direction fromDirection ) {
		base.Focus (fromDirection);
		if (param) {
			LevelSelectWorld level = Singleton<LevelSelectManager>.Instance.CurrentWorld;
			
			if (level.CanSelectLevel(param.LevelName)) {
				level.SelectLevel(param.LevelName);
			} else {
				Defocus(fromDirection);
				backupUIFocus.Focus(fromDirection);
			}
		}
	}
	
	public override void Defocus( Focusable.Direction toDirection ) {
		base.Defocus (toDirection);
	}

	public override void Clicked () {
		if (param) {
			param.Clicked ();
		}
	}
	
	protected override void Start() {
		// param must be read before base.Start, because base.Start can call Focus, which uses
		// param.
		param = GetComponent<LevelSelectParams>();
		base.Start();
	}
}
