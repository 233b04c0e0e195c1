using UnityEngine;

/// <summary>
/// Handle all time flow in the game. If you need to pause, change the playing speed,
/// use a coroutine, or any other controlling the time operation, use this class.
/// </summary>
public class GameFlowController : Singleton<GameFlowController>
{
	private bool paused = false;

	private bool tutorialOn = false;

	public float timeScale = 1.0f;

	/// <summary>
	/// During a load the timescale is left as the load set it.
	/// </summary>
	public void Start()
	{
		// if we are loading the game, leave the timescale alone. Otherwise, we set it to the default value.	
		if(!Singleton<GameProgression>.Instance.LoadInProgress())
		{
			Time.timeScale = timeScale;
		}
	}

	public bool Paused
	{
		get { return paused; }
	}

	public float TimeScale
	{
		get { return timeScale; }
		set 
		{ 
			timeScale = value;

			// Only applied while running and unpaused; a paused game takes the stored value on
			// Unpause.
			if(!paused && Singleton<GameProgression>.Instance.IsGameRunning() && Time.timeScale > 0f)
			{
				Time.timeScale = value;
			}

		}
	}
	
	public bool TutorialOn 
	{
		get { return tutorialOn; }
		set { tutorialOn = value; }
	}

	public void Pause()
	{
		// Pausing is blocked while a tutorial is showing.
		if(!paused && !tutorialOn)
		{		
			paused = true;
			Time.timeScale = 0f;
			
			Singleton<MusicController>.Instance.PauseMusic();
			
			Singleton<HUDManager>.Instance.Pause(true);
		}
	}

	public void Unpause()
	{
        Logger.Log("trigger pause");
		if(paused)
		{			
            paused = false;
            Time.timeScale = timeScale;

			Singleton<MusicController>.Instance.ResumeMusic();
					
			Singleton<HUDManager>.Instance.Pause(false);
		}
	}

	public void TriggerRestart()
	{
		Singleton<GameProgression>.Instance.ResetLevel();
	}

	public void TriggerRestartFromStart()
	{
		Singleton<GameProgression>.Instance.ResetLevelFromStart();
	}

	public void TriggerGoToLevelSelect()
	{
		Singleton<GameProgression>.Instance.GoToLevelSelect();
	}

	public void TriggerGoToStore()
	{
		Singleton<GameProgression>.Instance.GoToStore();
	}

	public void TriggerNextLevel()
	{
		Singleton<GameProgression>.Instance.GoToNextLevel();
	}
}
