/*
 * Describes one node on the level-select map and drives the UI button that stands for it. Start
 * spawns the button under the UI root for this node's world and caches the level's objectives, and
 * LateUpdate then keeps the button pinned over this object's projected screen position.
 * LevelSelectWorld calls UpdateLockStatus with the highest unlocked world to pick the button's
 * state from unlock, crest, grade and objective progress. Clicks go to Clicked, which starts the
 * level or shows a dialog explaining why it can't start, depending on type and lock status. Lock
 * and crest values are read live from the unlocking and objectives singletons on every access.
 */
using UnityEngine;

public class LevelSelectParams : MonoBehaviour
{
	public enum LevelType
	{
		Level,
		Knightmare,
		Gate,
        Tournament,
        Construction
	};

	// populated internally
	[HideInInspector]
	public string levelName;

    /// <summary>
    /// Index into the per-world UI roots used in Start, and compared with the highest unlocked
    /// world to hide buttons of worlds not yet reached.
    /// </summary>
    public int world;

    /// <summary>
    /// Title shown on the button for every type except gates, whose title is replaced by an
    /// earned/required crest count.
    /// </summary>
    public string uiTitleText;
	
	public LevelType levelType;

	// our prefab of the button to spawn
	public GameObject levelButtonPrefab;

	// our spawned button
	private GameObject spawnedButton;

	// cache our button
	private LevelSelectLevelButton button;

	// our objectives for this level
	private ObjectivesManager.ObjectiveType[] objectives;

    public ObjectivesManager.ObjectiveType[] Objectives
    {
        get { return objectives; }
    }

	// our vector3 2d position we last aligned to
	private Vector3 lastScreenPosition;

	// the camera we draw to
	private Camera uiCamera;

	// are we currently selected?
	private bool currentlySelected;

    // were objectives completed last time?
    private int previousObjectivesComplete;

    /// <summary>
    /// Count from the latest UpdateLockStatus pass; previousObjectivesComplete holds the one before
    /// it, so AllQuestsDone fires only when the count rises to the full total.
    /// </summary>
    private int currentObjectivesComplete;

	public string LevelName
	{
		get { return levelName; }
		set { levelName = value; }
	}

	/// <summary>
	/// Not cached: each read asks the unlocking singleton again, so the value reflects progress
	/// made since the last refresh.
	/// </summary>
	public bool Locked
	{
        get { return Singleton<MasterOfUnlocking>.Instance.GetLocked(this.levelName); }
	}

    public bool DependentLevelsCompleted
    {
        get { return Singleton<MasterOfUnlocking>.Instance.GetDependentLevelsComplete(this.levelName); }
    }

	public int RequiredCrests
	{
        get { return Singleton<MasterOfUnlocking>.Instance.GetNeedsCrests(this.levelName);     }
	}

    /// <summary>
    /// Assigned by LevelSelectWorld in its Start; when present, its zoom level scales the spawned
    /// button in AlignToObject.
    /// </summary>
    private CameraDrag cameraDrag;
    public CameraDrag CameraController
    {
        set { cameraDrag = value; }
    }

    public int World
    {
        get { return world; }
        set { world = value; }
    }

	public bool IsNormalLevel
	{
		get{ return levelType == LevelType.Level; }
	}
	
	public bool IsKnightmare
	{
		get{ return levelType == LevelType.Knightmare; }
	}

    public bool IsConstruction
    {
        get { return levelType == LevelType.Construction; }
    }

	public bool IsGate
	{
		get{ return levelType == LevelType.Gate; }
	}  

    public bool IsTournament
    {
        get { return levelType == LevelType.Tournament; }
    }  

	/// <summary>
	/// Chooses the button's state for this node. Nothing happens until Start has spawned the
	/// button, which also keeps the objectives array, filled in Start, from being read before it
	/// exists.
	/// </summary>
	public void UpdateLockStatus(int highestUnlockedWorld)
	{
		if (button)
        {
			// Gates in a reached world show as Locked while crests are short and as Open once
			// enough are earned; gates in worlds past highestUnlockedWorld are Hidden.
			if (levelType == LevelType.Gate)
			{
				if (RequiredCrests > Singleton<ObjectivesManager>.Instance.ObjectivesComplete && world <= highestUnlockedWorld)
				{
					button.State = LevelSelectLevelButton.ButtonState.Locked;

					string title = string.Empty;

					if (levelType == LevelType.Gate)
                    {
						title = Singleton<ObjectivesManager>.Instance.ObjectivesComplete.ToString() + "/" + Singleton<MasterOfUnlocking>.Instance.GetNeedsCrests(levelName).ToString();
                    }

					// Setup runs again so the title shows the current count, e.g. 5 crests earned
					// against 12 needed gives 5/12.
					button.Setup(this, title, levelName);
				}
				else if (RequiredCrests <= Singleton<ObjectivesManager>.Instance.ObjectivesComplete && world <= highestUnlockedWorld)
				{
					button.State = LevelSelectLevelButton.ButtonState.Open;
				}
				else
				{
					button.State = LevelSelectLevelButton.ButtonState.Hidden;
				}
			}
			else if (levelType == LevelType.Construction)
			{
				// A construction node becomes visible, though still Locked, only after its level's
				// CompleteLevel objective is done.
				if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.CompleteLevel))
					button.State = LevelSelectLevelButton.ButtonState.Locked;
				else
					button.State = LevelSelectLevelButton.ButtonState.Hidden;
			}
			else if (Locked)
			{
				// Locked levels stay Hidden if their world is beyond the highest unlocked one, if
				// they need more crests than have been earned, or, for Knightmare levels, until
				// their dependent levels are complete; otherwise they show as Locked.
				if (world > highestUnlockedWorld)
                    button.State = LevelSelectLevelButton.ButtonState.Hidden;
                else if(RequiredCrests > 0 && RequiredCrests > Singleton<ObjectivesManager>.Instance.ObjectivesComplete)
				{
					button.State = LevelSelectLevelButton.ButtonState.Hidden;
				}
                else if (levelType == LevelType.Knightmare && !DependentLevelsCompleted)
				{
					button.State = LevelSelectLevelButton.ButtonState.Hidden;
				}
				else
				{
					button.State = LevelSelectLevelButton.ButtonState.Locked;
				}
			}
			else if (this.levelType == LevelType.Tournament)
			{
				button.State = LevelSelectLevelButton.ButtonState.Open;
			}
			else
			{
                // Keeps the last pass's count before recomputing it, for the AllQuestsDone
                // comparison below.
                previousObjectivesComplete = currentObjectivesComplete;

				// Completed needs both an S grade and every objective of the level done; HasGrade
				// needs only the CompleteLevel objective.
				bool gotSRank = (Singleton<InventoryManager>.Instance.GetLevelGrade(levelName) == InventoryManager.LevelGrade.S &&
				    Singleton<ObjectivesManager>.Instance.GetNumberObjectivesCompleteForLevel(levelName) ==
				    Singleton<ObjectivesManager>.Instance.GetNumberObjectivesForLevel(levelName));
				bool hasGrade = false;
				if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, ObjectivesManager.ObjectiveType.CompleteLevel))
				{
					button.SetGrade(Singleton<InventoryManager>.Instance.GetLevelGrade(levelName));
					hasGrade = true;
				}
				
				if( gotSRank )
				{
					button.State = LevelSelectLevelButton.ButtonState.Completed;
				}
				else if( hasGrade )
				{
					button.State = LevelSelectLevelButton.ButtonState.HasGrade;
				}
				else
				{
					button.State = LevelSelectLevelButton.ButtonState.Open;
				}
				
	            // index numbers only the non-CompleteLevel objectives, so the button's quest slot
	            // 0 holds the first extra quest.
	            int index = 0;
                currentObjectivesComplete = 0;

                // the first quest is essentially "complete" the level, so don't count it
                if (hasGrade)
                {
                    currentObjectivesComplete++;
                }

				for (int i = 0; i < objectives.Length; i++)
				{
                    if (objectives[i] != ObjectivesManager.ObjectiveType.CompleteLevel)
                    {
                        bool isComplete = Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, objectives[i]);
                        button.SetQuestStatus(index, isComplete);
                        index++;

                        if (isComplete)
                        {
                            currentObjectivesComplete++;
                        }
                    }
				}

                // With objectives CompleteLevel plus two quests, a grade and both quests give 3,
                // equal to the length, so it fires; a later pass still at 3 does not fire again
                // because the previous count is then 3. The previous count starts at 0, so the
                // first full pass fires.
                if (currentObjectivesComplete == objectives.Length && currentObjectivesComplete > previousObjectivesComplete)
                {
                    button.AllQuestsDone();
                }
			}
		}
	}

	// we were clicked
	public void Clicked()
    {
		if (levelType == LevelType.Gate)
		{
			if (Locked)
			{
				GameObject confirmationBox = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
				UIConfirmationBox box = confirmationBox.GetComponent<UIConfirmationBox>();
				
				if (box != null)
				{
                    // The localized text is a format string filled with the crests still missing,
                    // e.g. 12 required minus 5 earned gives 7.
                    string fullText = string.Format(Localization.Localize("UnlockWithCrests"), (RequiredCrests - Singleton<ObjectivesManager>.Instance.ObjectivesComplete));
                    box.SetUp(fullText, "AcceptButton", null, "GateLockedTitle", null);
          			
					Singleton<WindowManager>.Instance.ShowDialog(box);
				}
			}
		}
        else if (levelType == LevelType.Construction)
		{
			if (button.State != LevelSelectLevelButton.ButtonState.Hidden)
			{
				GameObject confirmationBox = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
				UIConfirmationBox box = confirmationBox.GetComponent<UIConfirmationBox>();
				
				if (box != null)
				{
                    box.SetUp("ComingSoonExplanation", "AcceptButton", null, null, null);
          			
					Singleton<WindowManager>.Instance.ShowDialog(box);
				}
			}
		}
		else if (levelType == LevelType.Tournament)
		{
			Singleton<GameProgression>.Instance.GoToTournament();
		}
		else if (!Locked)
		{
			// StartLevel only records the level; the world opens the start dialog on a later
			// Update, once camera motion has finished.
			Singleton<LevelSelectManager>.Instance.CurrentWorld.StartLevel(LevelName);
            Singleton<UISoundPlayer>.Instance.PlayConfirm();
		}
		else
		{
            Singleton<UISoundPlayer>.Instance.PlayCancel();

            // The full-game unlock dialog takes priority, then the S-rank requirement, and last
            // the generic previous-chapter message.
            if (!Singleton<InventoryManager>.Instance.GetUnlockedFullGame() &&
                Singleton<MasterOfUnlocking>.Instance.RequiresGameUnlock(this.levelName))
            {
                Singleton<UIManager>.Instance.ShowGameUnlockDialog(null);
            }
            else if (this.levelType != LevelType.Construction && Singleton<MasterOfUnlocking>.Instance.GetNeedSRanks(LevelName))
			{
				GameObject confirmationBox = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
				UIConfirmationBox box = confirmationBox.GetComponent<UIConfirmationBox>();
				
				if (box != null)
				{
                    box.SetUp("UnlockWithSRank", "AcceptButton", null, "KnightmareLockedTitle", null);
					
					Singleton<WindowManager>.Instance.ShowDialog(box);
				}
			}
			else
			{
                GameObject confirmationBox = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
                UIConfirmationBox box = confirmationBox.GetComponent<UIConfirmationBox>();

                if (box != null)
                {
                    box.SetUp("UnlockPrevChapter", "AcceptButton", null, "LevelLockedTitle", null);

                    Singleton<WindowManager>.Instance.ShowDialog(box);
                }
			}
		}
	}

	/// <summary>
	/// The flag is stored even when the button does not exist yet, so Start can apply it once the
	/// button is spawned.
	/// </summary>
	public void SetSelected(bool selected)
    {
        this.currentlySelected = selected;

		if (button != null)
		{
			button.SetSelected(selected);
		}
	}
	
	// Use this for initialization
	private void Start()
    {
        // The button is parented under the UI root for this node's world, so world must be set
        // before Start runs.
        GameObject worldRoot = Singleton<LevelSelectUIController>.Instance.GetWorldUIRoot(this.world);

		objectives = Singleton<ObjectivesManager>.Instance.GetObjectivesForLevel(levelName);

		 //now we spawn our button
		spawnedButton = NGUITools.AddChild(worldRoot, levelButtonPrefab);
		
        // The button component may sit on a child of the prefab's root.
        button = spawnedButton.GetComponentInChildren<LevelSelectLevelButton>();

		//cache the camera so we can reuse it
		uiCamera = NGUITools.FindCameraForLayer(spawnedButton.layer);
		
		//setup button and set initial position
		if (button)
		{
			string title = uiTitleText;
			
			// Gates show earned/needed crests in place of uiTitleText.
			if (levelType == LevelType.Gate)
			{
				title = Singleton<ObjectivesManager>.Instance.ObjectivesComplete.ToString() + "/" + Singleton<MasterOfUnlocking>.Instance.GetNeedsCrests(levelName).ToString();
			}
			
			button.Setup(this, title, levelName);
			// Re-applies any selection made before the button existed.
			button.SetSelected(currentlySelected);
		}
	}

	// refresh
	private void LateUpdate()
    {
		// Runs in LateUpdate so the button follows the map after this frame's camera movement.
		AlignToObject();
	}
	
	//Aligns the fake button we spawned to our screen position
	void AlignToObject()
    {
		// Projects this node through the main camera, zeroes depth, and repositions only when the
		// point has moved beyond a 0.001 tolerance from the last aligned position.
		Vector3 newPos = Camera.main.WorldToScreenPoint(this.gameObject.transform.position);
		newPos.z = 0f;
		
		//the position has changed, move the thing
		if (!Mathfx.Approx(lastScreenPosition, newPos, 0.001f))
		{
			lastScreenPosition = newPos;
			
			if (uiCamera)
			{
				//get our mouse position as a matching world space pos to our 3D viewport
				Vector3 target = uiCamera.ScreenToWorldPoint(newPos); 
				
				//set our UI object's transform.
				spawnedButton.transform.position = target;
                if (cameraDrag)
                {
                    // Counter-scales the button against zoom, e.g. a zoom level of 2 gives half
                    // scale; this updates only when the screen position changes.
                    spawnedButton.transform.localScale = Vector3.one / cameraDrag.ZoomLevel;
                }
			}
		}		
	}
}
