using UnityEngine;

/// <summary>
/// The state stays Open; SetButtonState ignores every assignment.
/// </summary>
public class LevelSelectLevelButtonTournament : LevelSelectLevelButton {
	
	void Start() {
		currentState = ButtonState.Open;
	}

	// we always set state to open in knightmare since it's a mode, not a gate that comes and goes
	protected override void SetButtonState(ButtonState state) {
	}
}
