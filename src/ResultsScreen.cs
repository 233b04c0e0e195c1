using UnityEngine;
using System.Collections;


/// <summary>
/// Runs the results dialog at level end. SetUp must be called first: it stores the ResultsInfo,
/// caches the current and next level names, and hides the grade icon, hat, bonus bars and
/// checkmark. StartSequence then runs ResultsSequence, which reveals three bonus bars in turn (base
/// payout, objective bonus, no-checkpoint bonus), with grade, hat and checkmark effects in between;
/// each step awaits the coroutine before it. Closing with 0 opens level select with the next level
/// pending, and 1 restarts the current level.
/// </summary>
public class ResultsScreen : UIDialogBox 
{
	public UILabel	titleLabel;
	public UISprite objectiveIcon;
	public UISprite levelGradeIcon;
	public ResultsBarParams[] bonusBars;
	public GameObject confettiAnchor;
	public GameObject hatFound;
	public AudioSet hatFoundSFX;

	public AudioSet checkmarkSFX;

	
	public GameObject completedObjectiveFX;
	public GameObject gotCoinsFX;
	public GameObject checkmarkFX;
	public GameObject gradeFX;


	private GameObject spawnedConfettiFX = null;
	
	private string currentLevel;
	private string nextLevel;
	private LevelEnd.ResultsInfo results;

	private GameObject bonusBarFX1 = null;
	private GameObject bonusBarFX2 = null;
	private GameObject bonusBarFX3 = null;
	
	

	public GameObject completedObjectiveCheck = null;

	/// <summary>
	/// Pause between stages; several stages wait it two or three times in a row, so at 1.5 s the
	/// gap before the third bar is 4.5 s.
	/// </summary>
	public float delayBetweenShowingRewardBar = 1.5f;

	public void SetUp(LevelEnd.ResultsInfo currentResults)
	{
		results = currentResults;

		currentLevel = results.levelName;
	
		// Cached at setup and used as the pending level when the dialog closes with 0.
		nextLevel = Singleton<GameProgression>.Instance.GetNextLevel();
		titleLabel.text = Localization.Localize(results.levelName);

		levelGradeIcon.gameObject.SetActive(false);
		hatFound.SetActive(false);


		//Need to get information from the current objective
		//Does the player have the specific objective completed?
		//By default show the current objective
		objectiveIcon.spriteName = Singleton<ObjectivesManager>.Instance.ObjectiveSpriteName(results.objectiveType, true, Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(results.levelName, results.objectiveType));
		
		for(int i = 0; i < bonusBars.Length; i++)
		{
			bonusBars[i].gameObject.SetActive(false);
		}
		
		completedObjectiveCheck.SetActive(false);
	}	

	public void StartSequence()
	{
		StartCoroutine(ResultsSequence());
	}

	public override void Accept(int value)
	{
		// Base handling runs first, then the confetti spawned by ResultsSequence is destroyed so
		// it does not stay on screen after the dialog.
		base.Accept(value);
		
		//Remove results screen confetti
		if (spawnedConfettiFX)
		{
			Destroy(spawnedConfettiFX);
		}
	}

	/// <summary>
	/// Does not call the base implementation; only values 0 and 1 are acted on, and any other value
	/// does nothing here.
	/// </summary>
	protected override void CloseWithValue(int value)
	{
		
		//Continue on to the level select screen.
		if (value == 0)
		{
			// Guarded by Exists, so this works in scenes without a camera transition controller.
			if (Singleton<CameraTransitionController>.Exists)
			{
				Singleton<CameraTransitionController>.Instance.SnapToBlack();
			}
			
			//Set the pending level to the next level
			//go to level select
			Singleton<GameProgression>.Instance.PendingLevel = nextLevel;
		
			Singleton<GameProgression>.Instance.GoToLevelSelect();
		}
		//Otherwise, retry the current level.
		else if (value == 1)
		{

			Singleton<UIManager>.Instance.ShowLevelStart(currentLevel, true, Singleton<ObjectivesManager>.Instance.SelectedObjective);
		}


	}

	private IEnumerator ResultsSequence()
	{
		if (Singleton<CameraTransitionController>.Exists)
		{
			Singleton<CameraTransitionController>.Instance.SnapFromBlack();
		}

		// barIndex goes 0, 1, 2, so bonusBars needs at least three entries.
		int barIndex = 0;

		
		//First, show all the earned bonuses (level complete, collected coins)
		bonusBars[barIndex].gameObject.SetActive(true);
		ResultsBarParams barInfo = bonusBars[barIndex];
		if(barInfo)
		{
			// Bar 0 shows the collected-coin payout when present, and otherwise the level-complete
			// payout.
			if (results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.CollectedCoins))
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsCollectedCoins"), results.payouts[LevelEnd.ResultsInfo.PayoutType.CollectedCoins], true));
			}
			else
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsCompletedChapter"), results.payouts[LevelEnd.ResultsInfo.PayoutType.BeatLevel], true));
			}
		}
		
		barIndex++;

		// Between bar 0 and the grade stage there are two pauses (3 s at 1.5 s each), or three
		// (4.5 s) when the hat is shown after the first.
		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));
		
		if (results.secretFound)
		{
			hatFound.SetActive(true);
			hatFoundSFX.Play();
			yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));
		}

		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));
		
		//Now, if the objective type is complete level, we need to zoom in the grade icon
		if (results.objectiveType == ObjectivesManager.ObjectiveType.CompleteLevel)
		{
			levelGradeIcon.spriteName = Singleton<UIManager>.Instance.GetGradeIcon(results.earnedGrade);
			levelGradeIcon.gameObject.SetActive(true);
			
			
			// The grade icon scales in through its TweenScale, reset to the beginning so it
			// replays; the stamp sound waits for the tween's duration.
			TweenScale tween = levelGradeIcon.gameObject.GetComponent<TweenScale>();
			
			if (tween)
			{
				tween.enabled = true;
				
				tween.ResetToBeginning();
				tween.Play();
				
				yield return StartCoroutine(Utils.WaitForSecondsRealTime(tween.duration));
			}
			
			Singleton<UISoundPlayer>.Instance.PlayStamp();
			
			//Play the FX
			Camera uiCamera = UICamera.mainCamera;				
			if (uiCamera)
			{
				GameObject spawnedGradeFX = NGUITools.AddChild(Singleton<UIManager>.Instance.GetRoot(), gradeFX);
				
				// Spawned under the UI root, then placed at the origin of the grade icon's parent.
				spawnedGradeFX.transform.parent = levelGradeIcon.transform.parent;
				spawnedGradeFX.transform.localPosition = Vector3.zero;
				
			}
			
			
		}


		//Now, show the appropriate objective bonus
		bonusBars[barIndex].gameObject.SetActive(true);
		barInfo = bonusBars[barIndex];

		if(barInfo)
		{
			// Only the first payout found is shown, checked in this order: new objective, repeated
			// objective, S rank, repeated S rank. With none of them, the bar shows 0 as failed
			// with no confetti, labeled as S rank on CompleteLevel levels.
			bool spawnConfetti = true;
			if (results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.CompletedObjective))
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsCompletedObjective"), results.payouts[LevelEnd.ResultsInfo.PayoutType.CompletedObjective], true));
			}
			else if (results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.CompletedObjectiveAgain))
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsCompletedObjectiveAgain"), results.payouts[LevelEnd.ResultsInfo.PayoutType.CompletedObjectiveAgain], true));
			}
			else if (results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.SRank))
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsSRank"), results.payouts[LevelEnd.ResultsInfo.PayoutType.SRank], true));
			}
			else if (results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.SRankAgain))
			{
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsSRankAgain"), results.payouts[LevelEnd.ResultsInfo.PayoutType.SRankAgain], true));
			}
			else if (results.objectiveType == ObjectivesManager.ObjectiveType.CompleteLevel)
			{
				//Player didn't earn the S rank bonus, so show it as failed
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsSRank"), 0, false));
				spawnConfetti = false;
			}
			else
			{
				//Player didn't earn the objective bonus, so show it as failed
				yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsCompletedObjective"), 0, false));
				spawnConfetti = false;
			}
			
			if (spawnConfetti)
			{
				Camera uiCamera = UICamera.mainCamera;				
				if (uiCamera)
				{
					spawnedConfettiFX = NGUITools.AddChild(Singleton<UIManager>.Instance.GetRoot(), completedObjectiveFX);
					
					spawnedConfettiFX.transform.parent = confettiAnchor.transform;
					spawnedConfettiFX.transform.localPosition = Vector3.zero;
					
				}
				
			}


		}


		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));
		
		//Check the remaining objectives (by checking the completed objectives) to see if we should show the checkbox
		if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(results.levelName, results.objectiveType))
		{
			// For CompleteLevel with a nonzero earned grade the checkmark stays hidden; otherwise
			// it appears with sound and effect only when completedObjectiveThisRun is set.
			if (results.objectiveType == ObjectivesManager.ObjectiveType.CompleteLevel && results.earnedGrade != 0)
			{
				completedObjectiveCheck.SetActive(false);
			}
			else if (results.completedObjectiveThisRun)
			{
				completedObjectiveCheck.SetActive(true);
				checkmarkSFX.Play();
				
				Camera uiCamera = UICamera.mainCamera;				
				if (uiCamera)
				{
					
					GameObject checkmark = NGUITools.AddChild(Singleton<UIManager>.Instance.GetRoot(), checkmarkFX);
					
					checkmark.transform.parent = completedObjectiveCheck.transform;
					checkmark.transform.localPosition = new Vector3(0,0,0);
				}
				
				
				
			}
		}
		
		
		barIndex++;
		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));


		//Now, see if there are any remaining bonuses to hand out (no checkpoints)
		bool noCheckpoints = results.payouts.ContainsKey(LevelEnd.ResultsInfo.PayoutType.NoCheckpoints);
		int noCheckpointsPayout = 0;
		if (noCheckpoints)
		{
			noCheckpointsPayout = results.payouts[LevelEnd.ResultsInfo.PayoutType.NoCheckpoints];
		}
		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenShowingRewardBar));


		//Now, show the remaining bonuses
		bonusBars[barIndex].gameObject.SetActive(true);
		barInfo = bonusBars[barIndex];
		if(barInfo)
		{
			yield return StartCoroutine(barInfo.Appear(Localization.Localize("ResultsNoCheckpoints"), noCheckpointsPayout, noCheckpoints));
			
		}
		
		
		
	}
}
