using System.Collections;
using UnityEngine;

/// <summary>
/// The in-level HUD: the wind-up gear, the action buttons, the pause button and screen, the
/// tutorial popup and the boss's health. Its parts are set in the inspector; a part that is not
/// set is skipped.
/// </summary>
public class HUDManager : Singleton<HUDManager> {
	public GameObject hudRoot;
	public GearParams gear;
	public HUDButtonParams buttons;
	public PauseParams pauseParams;
	public HUDTutorial tutorial;
	public GameObject bossHealthRoot;
	public UILabel bossHealthLabel;
	public UISprite bossHealthBar;
	public GameObject pauseScreenPrefab;

	private PauseScreen pauseScreen;
	private KnightInventory playerInventory;
	private int bossMaxHealth;

	public Vector3 GearPosition {
		get { return gear != null ? gear.KeyPosition : Vector3.zero; }
	}

	/// <summary>
	/// Shows the HUD after delay seconds (the level's intro).
	/// </summary>
	public void Show(float delay) {
		StopAllCoroutines();
		StartCoroutine(ShowAfter(delay));
	}

	private IEnumerator ShowAfter(float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		SetActive(hudRoot, true);
		ShowPauseHUD(true);
		if (gear != null) {
			gear.SwitchTo3D();
			gear.StartGear();
		}
	}

	public void Hide() {
		StopAllCoroutines();
		SetActive(hudRoot, false);
	}

	public void ShowPauseHUD(bool show) {
		if (pauseParams != null) {
			SetActive(pauseParams.pauseButton, show);
			SetActive(pauseParams.restartButton, show);
		}
	}

	/// <summary>
	/// Opens the pause screen (hiding the pause button), or takes it away again.
	/// </summary>
	public void Pause(bool paused) {
		ShowPauseHUD(!paused);
		if (paused) {
			if (pauseScreen == null && pauseScreenPrefab != null) {
				GameObject screen = Singleton<UIManager>.Instance.SpawnPrefab(pauseScreenPrefab);
				pauseScreen = screen.GetComponent<PauseScreen>();
			}
			if (pauseScreen == null) {
				Logger.Log("HUDManager: no pause screen to show");
				return;
			}
			pauseScreen.Setup(Singleton<ObjectivesManager>.Instance.SelectedObjective,
				Singleton<GameProgression>.Instance.GetCurrentLevel(),
				Singleton<TournamentManager>.Instance.TournamentActive, false);
			Singleton<WindowManager>.Instance.ShowDialog(pauseScreen);
		} else if (pauseScreen != null && Singleton<WindowManager>.Instance.IsDialogTop(pauseScreen)) {
			pauseScreen.Cancel();
		}
	}

	/// <summary>
	/// The knight died: the gear shows it.
	/// </summary>
	public void Died(bool fromTime) {
		if (gear != null) {
			gear.SetDeathMode();
		}
	}

	/// <summary>
	/// The level went back to a checkpoint: the gear runs again, fully wound.
	/// </summary>
	public void Restart() {
		if (gear != null) {
			gear.StartGear();
			gear.UpdateWindUpGear(1f);
		}
	}

	/// <summary>
	/// The knight was wound up, by a key or by a successful action: the gear shows it.
	/// </summary>
	public void WindUp(bool viaKey) {
		if (gear != null) {
			gear.WindUp(viaKey);
		}
	}

	public void LevelEnd() {
		if (gear != null) {
			gear.StopGear();
		}
	}

	/// <summary>
	/// Shows only the buttons for actions the knight may do.
	/// </summary>
	public void AbilitiesChanged(KnightInventory inventory) {
		playerInventory = inventory;
		if (buttons == null) {
			return;
		}
		SetActive(buttons.JumpButtonRoot, inventory.JumpAllowed);
		SetActive(buttons.SwordButtonRoot, inventory.AttackAllowed);
		SetActive(buttons.ShieldButtonRoot, inventory.ShieldAllowed);
		SetActive(buttons.DownButtonRoot, inventory.SlideAllowed);
	}

	/// <summary>
	/// Shows the button for the action the tutorial taught.
	/// </summary>
	public void ShowTutorialButton(TutorialController.Topic topic) {
		if (buttons == null) {
			return;
		}
		switch (topic) {
		case TutorialController.Topic.Jump:
		case TutorialController.Topic.DoubleJump:
		case TutorialController.Topic.WallJump:
			SetActive(buttons.JumpButtonRoot, true);
			break;
		case TutorialController.Topic.Sword:
			SetActive(buttons.SwordButtonRoot, true);
			break;
		case TutorialController.Topic.Shield:
			SetActive(buttons.ShieldButtonRoot, true);
			break;
		case TutorialController.Topic.Slide:
			SetActive(buttons.DownButtonRoot, true);
			break;
		}
	}

	public void ShowTutorial(TutorialController.Topic topic) {
		if (tutorial != null) {
			tutorial.gameObject.SetActive(true);
			tutorial.Topic = topic;
		}
	}

	public void HideTutorial() {
		if (tutorial != null) {
			tutorial.gameObject.SetActive(false);
		}
	}

	public void SetUpBossHealth() {
		bossMaxHealth = 0;
		SetActive(bossHealthRoot, true);
	}

	/// <summary>
	/// The first value after SetUpBossHealth counts as full health.
	/// </summary>
	public void UpdateBossHealth(int hitPoints) {
		if (bossMaxHealth <= 0) {
			bossMaxHealth = hitPoints;
		}
		if (bossHealthLabel != null) {
			bossHealthLabel.text = Mathf.Max(hitPoints, 0).ToString();
		}
		if (bossHealthBar != null && bossMaxHealth > 0) {
			bossHealthBar.fillAmount = Mathf.Clamp01(hitPoints / (float)bossMaxHealth);
		}
	}

	void Update() {
		// The gear follows the knight's wind.
		if (gear == null) {
			return;
		}
		if (playerInventory == null) {
			GameObject player = GameObject.FindWithTag("Player");
			if (player != null) {
				playerInventory = player.GetComponent<KnightInventory>();
			}
		}
		if (playerInventory != null) {
			gear.UpdateWindUpGear(playerInventory.LifeLeft);
		}
	}

	private static void SetActive(GameObject target, bool active) {
		if (target != null) {
			target.SetActive(active);
		}
	}
}
