using UnityEngine;

/// <summary>
/// Base level button; subclasses decide in SetButtonState what each state shows.
/// </summary>
public class LevelSelectLevelButton : MonoBehaviour {
	public enum ButtonState {
		Open,
		HasGrade,
		Completed,
		Locked,
		Hidden
	}
	
	public UILabel title;
	public UISprite grade;
	public UISprite[] quests;
	public UISprite background;
	
	public GameObject lockIcon;
	public GameObject questParent;
	public GameObject completedCheck;
	public GameObject dot;
	public GameObject selectedObject;
	
	public Color lockTintColor;
	
	public string questOnSpriteName;
	public string questOffSpriteName;
	
	public string selectedSpriteName;
	public string deselectedSpriteName;
	
	/// <summary>
	/// Empty until Setup runs, so GetName and the unlock animations read an empty name before that.
	/// </summary>
	protected string levelName = string.Empty;
	
	// cached values so that we only set the parts we need to
	protected LevelSelectParams myParams;
	protected ButtonState currentState;
	protected ButtonState previousState;
	protected bool currentlySelected;
	
	protected BoxCollider myCollider;
	
	// Use this for initialization
	void Awake () {
		myCollider = gameObject.GetComponentInChildren<BoxCollider>();
		// Starts as Hidden, so the first State assignment reads Hidden as the previous state.
		currentState = ButtonState.Hidden;
	}
	
	/// <summary>
	/// Gets the name.  for identifying level
	/// </summary>
	public string GetName() {
		return levelName;
	}
	
	
	public ButtonState State {
		get { return currentState; }
		// Every assignment goes through the subclass override, including assigning the current
		// value again.
		set { SetButtonState(value); }
	}
	
	/// <summary>
	/// Setup the specified parentParams and titleText.
	/// </summary>
	/// <param name='parentParams'>
	/// Parent parameters.
	/// </param>
	/// <param name='titleText'>
	/// Title text.
	/// </param>
	public void Setup(LevelSelectParams parentParams, string titleText, string theLevelName) {
		if(title) {
			title.text = titleText;	
		}
		myParams = parentParams;
		levelName = theLevelName;
	}
	
	/// <summary>
	/// Sets the grade.
	/// </summary>
	/// <param name='theGrade'>
	/// The grade to set
	/// </param>
	public void SetGrade(InventoryManager.LevelGrade theGrade) {
		if(grade) {
			grade.spriteName = Singleton<UIManager>.Instance.GetGradeIconLevelMap(theGrade);
		}
	}
	
	/// <summary>
	/// Sets the quest status.
	/// </summary>
	/// <param name='index'>
	/// Index of quest to set specified completed status
	/// </param>
	/// <param name='completed'>
	/// Completed.
	/// </param>
	public void SetQuestStatus(int index, bool completed) {
		// An index past the end is logged and ignored; a negative index is not checked and throws.
		Logger.Assert(index < quests.Length, "Invalid index passed!");
		if(index < quests.Length) {
			if(completed) {
				quests[index].spriteName = questOnSpriteName;
			} else {
				quests[index].spriteName = questOffSpriteName;
			}
		}
	}
	
	public virtual void AllQuestsDone() {
		
	}
	
	/// <summary>
	/// Sets the selected state.
	/// So play correct animations
	/// </summary>
	public void SetSelected(bool selected) {
		currentlySelected = selected;
		if(currentState != ButtonState.Locked) {
			if(selected) {
				if(selectedObject) {
					selectedObject.SetActive(true);
				}
			} else {
				if(currentState != ButtonState.Hidden) {
					if(selectedObject) {
						selectedObject.SetActive(false);
					}
					
					// turn grade back on if we are not currently selected and grade is not null
					if(!myParams.IsKnightmare && grade) {
						if(currentState == ButtonState.HasGrade || currentState == ButtonState.Completed) {
							grade.gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the state of the button.
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	protected virtual void SetButtonState(ButtonState state) {
		
	}
	
	void OnClick () {
		// The click focus manager can reject this collider, for example while another element
		// holds focus.
		if(!Singleton<ClickFocusManager>.Instance.ProposeClick(collider)) {
			return;	
		}
		
		if(currentState != ButtonState.Hidden) {
			myParams.Clicked();
		}
	}
}
