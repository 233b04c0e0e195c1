/*
 * Pause dialog that shows the level title and current objective and turns button values into game
 * actions. Accept handles 0 by playing the unpause sound, 1 by restarting, and 2 by passing the
 * value on. When checkpoints are on, a restart first opens a second dialog whose answer is offset
 * by 100. CloseWithValue then unpauses on 0, quits on 2 (leaving the tournament or going to level
 * select), or restarts on 100 and above.
 */
using UnityEngine;

public class PauseScreen : UIDialogBox {
	public UILabel objectiveLabel;
	public UILabel titleLabel;
	public UISprite objectiveIcon;
	public GameObject restartButton;
	private bool tournamentActive;
	public void Setup(ObjectivesManager.ObjectiveType objective, string levelName, bool tournamentMode, bool foundHat) {
		objectiveLabel.text = Singleton<ObjectivesManager>.Instance.GetObjectiveText(objective);
		titleLabel.text = Localization.Localize(levelName);
		objectiveIcon.spriteName = Singleton<ObjectivesManager>.Instance.ObjectiveSpriteName(objective, true, true);
		tournamentActive = tournamentMode;
		if (tournamentActive) {
			// Restart is hidden during a tournament, which leaves only resume and quit.
			restartButton.SetActive(false);
		} else {
			restartButton.SetActive(true);
		}
		Singleton<UISoundPlayer>.Instance.PlayPause();
	}
	public override void Accept(int value) {
		if (value == 0) {
			Singleton<UISoundPlayer>.Instance.PlayUnpause();
			base.Accept(value);
		} else if (value == 1) {
			if (Singleton<InventoryManager>.Instance.GetCheckpointsOn()) {
				// The follow-up answer is shifted by 100 to keep it apart from the 0–2 pause
				// values: answer 0 becomes 100 and answer 1 becomes 101.
				Singleton<UIManager>.Instance.ShowDialog("PauseRestartDialog", "PauseRestartChapter", "PauseRestartCheckpoint", null, new System.Action<int>((int passedValue) => {
					base.Accept(passedValue + 100);
				}));
			} else {
				Singleton<GameProgression>.Instance.ResetLevel();
				base.Accept(value);
			}
		} else if (value == 2) {
			base.Accept(value);
		}
	}
	protected override void CloseWithValue(int value) {
		if (value == 0) {
			Singleton<GameFlowController>.Instance.Unpause();
		} else if (value == 2) {
			if (tournamentActive) {
				Singleton<TournamentManager>.Instance.QuitTournament();
			} else {
				Singleton<GameProgression>.Instance.GoToLevelSelect();
			}
		} else if (value >= 100) {
			GameFlowController flowController = Singleton<GameFlowController>.Instance;
			// 100 restarts from the level start only when more than one checkpoint has been
			// activated, otherwise it does an ordinary restart; any other value of 100 or more,
			// such as 101, always restarts normally.
			if (value == 100) {
				if (Singleton<CheckpointRegistry>.Instance.NumberofCheckpointsActivated > 1) {
					flowController.TriggerRestartFromStart();
				} else {
					flowController.TriggerRestart();
				}
			} else {
				flowController.TriggerRestart();
			}
		}
	}
}
