/*
 * Level-start dialog that shows a level's name, one star slot per objective, its grade icon and
 * whether the secret was found. Setup fills these in and remembers the level. Closing with value 0
 * then launches that level, first going through its cutscene if it has one and is not yet
 * completed, while any other close value returns to level select. Setup also picks which objective
 * slot starts selected and, on TV platforms, gives that slot input focus.
 */
using UnityEngine;

public class LevelSelectScreen : UIDialogBox
{
	public UILabel titleText;
	
	public UILevelStartSelection[] stars;

    public GameObject foundHat;
	
	public UISprite levelGradeIcon;

    public float delayBetweenShowingUnlockFX;

    private string currentLevelFileName;

	protected override void CloseWithValue(int value)
	{
		base.CloseWithValue (value);
        // Value 0 is treated as start; if Setup never set a level it falls back to level select.
        if (value == 0 && currentLevelFileName != null)
        {
            string precursor = Singleton<MasterOfUnlocking>.Instance.GetCutscene(currentLevelFileName);
            // The cutscene plays first only until the level is completed; the real level is stored
            // in PendingLevel while the cutscene loads.
            if (!Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(currentLevelFileName, ObjectivesManager.ObjectiveType.CompleteLevel) && precursor != null)
            {
                Singleton<GameProgression>.Instance.PendingLevel = currentLevelFileName;
                Singleton<GameProgression>.Instance.GoToLevel(precursor);
            }
            else
            {
                Singleton<GameProgression>.Instance.GoToLevel(currentLevelFileName);
            }
        }
        else
        {
            Singleton<GameProgression>.Instance.GoToLevelSelect();
        }
    }
	
	public void Setup(string levelName, bool forceSelection, ObjectivesManager.ObjectiveType selection)
	{
		// Set once any slot is selected; if none is, slot 0 is selected as a fallback after the
		// loop.
		bool firstFound = false;
		
		this.titleText.text = Localization.Localize(levelName);
		
		ObjectivesManager.ObjectiveType[] objectives = Singleton<ObjectivesManager>.Instance.GetObjectivesForLevel(levelName);
		
		for( int i = 0; i < stars.Length; i++ )
		{
			// Slots beyond the level's objective count are hidden.
			if( i < objectives.Length )
			{
				stars[i].gameObject.SetActive(true);

				ObjectivesManager.ObjectiveType objective = objectives[i];
				bool completed =  Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, objectives[i]);
				bool selected = false;
				
				// A forced selection picks the slot whose objective matches; otherwise the first
				// uncompleted objective is selected.
				if( forceSelection )
				{
					if(objective == selection)
					{
						selected = true;
						firstFound = true;

                        if(PlatformTools.Instance.IsTV())
                        {
                            Focusable startFocusable = stars[i].gameObject.GetComponent<Focusable>();
                            if(startFocusable)
			    		    {
                                startFocusable.Focus(Focusable.Direction.None);
                            }
                        }
					}
				}
				else
				{
					if( !completed && !firstFound )
					{
						selected = true;
						firstFound = true;

                        if(PlatformTools.Instance.IsTV())
                        {
                            Focusable startFocusable = stars[i].gameObject.GetComponent<Focusable>();
                            if(startFocusable)
			    		    {
                                startFocusable.Focus(Focusable.Direction.None);
                            }
                        }
					}
				}
				
				// True when the level is done or this slot is the CompleteLevel one; passed on to
				// the slot's status display.
				bool allCompleted = false;

				if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.CompleteLevel) ||
				    objective == ObjectivesManager.ObjectiveType.CompleteLevel)
				{
					allCompleted = true;
				}

                // The CompleteLevel slot counts as completed only with an S grade, not merely for
                // finishing.
                if (objective == ObjectivesManager.ObjectiveType.CompleteLevel && Singleton<InventoryManager>.Instance.GetLevelGrade(levelName) != InventoryManager.LevelGrade.S)
                {
                    completed = false;
                }
                
				// On the first visit after finishing the level, while at most one objective is
				// complete and the effect has not been shown, every slot but the first plays the
				// crest-change animation, staggered by delayBetweenShowingUnlockFX, e.g. 0.2 gives
				// slot 3 a 0.6 second delay.
				if (i != 0 && Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.CompleteLevel) &&
                    !Singleton<LevelSelectManager>.Instance.GetHasShownLevelFX(levelName) &&
                    Singleton<ObjectivesManager>.Instance.GetNumberObjectivesCompleteForLevel(levelName) <= 1)
                {
                    stars[i].StartCrestChange(objective, selected, (delayBetweenShowingUnlockFX * i));

                    // The level is marked as shown when the last objective slot is reached, so the
                    // animation does not replay on later opens.
                    if (i == (objectives.Length - 1))
                    {
                        Singleton<LevelSelectManager>.Instance.AddLevelAsShown(levelName);
                    }
                }
                else
                {
    				stars[i].UpdateStatus(objective, completed, allCompleted, selected);
                }
			}
			else
			{
				stars[i].gameObject.SetActive(false);
			}
		}
		
		//hack- if we have nothing selected, select the flag
		if( !firstFound )
		{
			// With nothing selected, slot 0 is shown as the selected CompleteLevel slot, unlocked
			// only when the grade is S.
			bool unlocked = true;

            if (Singleton<InventoryManager>.Instance.GetLevelGrade(levelName) != InventoryManager.LevelGrade.S)
            {
				unlocked = false;
			}
			
			stars[0].UpdateStatus(ObjectivesManager.ObjectiveType.CompleteLevel, unlocked, true, true);

            if(PlatformTools.Instance.IsTV())
            {
                Focusable startFocusable = stars[0].gameObject.GetComponent<Focusable>();
                if(startFocusable)
			    {
                    startFocusable.Focus(Focusable.Direction.None);
                }
            }
		}

        levelGradeIcon.gameObject.SetActive(false);

        // The grade icon appears only once the level is completed and the grade is not U.
        if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.CompleteLevel))
        {
            InventoryManager.LevelGrade currentGrade = Singleton<InventoryManager>.Instance.GetLevelGrade(levelName);
            if (currentGrade != InventoryManager.LevelGrade.U)
            {
                levelGradeIcon.gameObject.SetActive(true);
                levelGradeIcon.spriteName = Singleton<UIManager>.Instance.GetGradeIcon(currentGrade);
            }

        }

        if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.GotSecret))
        {
            foundHat.SetActive(true);
        }
        else
        {
            foundHat.SetActive(false);
        }

        // Stored last; CloseWithValue reads it to decide which level to load.
        this.currentLevelFileName = levelName;
    }
}
