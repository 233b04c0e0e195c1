using UnityEngine;

// Base for buttons that can be pushed to select part of a setup.
public class SetupSelectItem : MonoBehaviour
{
    public Animation selectedAnimation;         // Animation that can run on selection.
    public UILabel titleLabel;                  // Label to set with the title of this select item.
    public UILabel descriptionLabel;            // Label to set with the description of this select item.
    public string title;                        // Title text to be set on the panel.	
    public string description;                  // Description text to be set on the panel.
    public GameObject lockObject;               // Optional lock item that will hide other select items while displaying the lock.
    public bool ignoreLockFlag;                 // Ignore the "locked" flag.
    public ScrollingPanel scrollingPanel;       // Container for this item.
    public GameObject nextButton;               // Button to display when enabled.
    public GameObject disabledNextButton;       // Button to display when disabled.
    public bool forceNextButtonDisabled;        // Force the next button to be disabled.

    protected bool unlocked = false;
    protected bool dirty = true;

    /// <summary>
    /// A selection can go ahead only when it is unlocked and the next button is not forced off.
    /// </summary>
    protected bool Available { get { return unlocked && !forceNextButtonDisabled; } }
	
	// Item was selected either by the player or a script.
    protected virtual void Selected()
	{
        if (selectedAnimation)
        {
            selectedAnimation.Play();
        }
        if (titleLabel)
        {
            titleLabel.text = Localization.Localize(title);
        }
        if (descriptionLabel)
        {
            // A locked item that does not ignore the lock shows empty description text.
            if (!unlocked && !ignoreLockFlag)
            {
                descriptionLabel.text = string.Empty;
            }
            else
            {
                descriptionLabel.text = Localization.Localize(description);
            }
        }
        if (!unlocked || forceNextButtonDisabled)
        {
            if (nextButton)
            {
                nextButton.SetActive(false);
            }
            if (disabledNextButton)
            {
                disabledNextButton.SetActive(true);
            }
        }
        else
        {
            if (nextButton)
            {
                nextButton.SetActive(true);
            }
            if (disabledNextButton)
            {
                disabledNextButton.SetActive(false);
            }

	        // The selection is applied only in the available branch, but ClearSelection is still
	        // called on every deselect.
	        ApplySelection();
        }
	}
	
	// Apply whatever changes to the database needed to make this selection happen for gameplay.
	protected virtual void ApplySelection()
	{
		
	}
	
	// Clear whatever changes were made when calling ApplySelection().  Only if they should not be persistant.
	protected virtual void ClearSelection()
	{
		
	}

    // Item was deselected either by the player or a script.
    void Deselected()
    {
        if (selectedAnimation)
        {
            selectedAnimation.Stop();
        }
        ClearSelection();
    }

    // Select this child on click.
    protected virtual void OnClick()
    {
        // ClickFocusManager can turn the click down, for example while another element has focus.
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
        {
            return;
        }

        SelectChild();
    }

    // Select this child.
    public void SelectChild()
    {
        if (scrollingPanel)
        {
            scrollingPanel.SelectChild(gameObject, false);
        }
    }

	// Refresh the status the next time this item is updated.
	public virtual void OnEnable()
	{
		// Marking the item dirty makes the next Update recompute the lock state after the item is
		// re-enabled.
		dirty = true;
    }

    // Update whether this item is unlocked or not.
	public virtual void Update()
	{
		// Setup the initial description and status.
		if (dirty)
		{
			dirty = false;
			// Reset before evaluation; with a lock object and ignoreLockFlag set, unlocked stays
			// false.
			unlocked = false;
			if (lockObject)
			{
				if (!ignoreLockFlag)
				{
					// With a lock object and the flag honoured, the item is always unlocked here,
					// so the lock object is always hidden.
					unlocked = true;
					if (!unlocked)
					{
						lockObject.SetActive(true);
						if (selectedAnimation)
						{
							selectedAnimation.gameObject.SetActive(false);
						}
					}
					else
					{
						lockObject.SetActive(false);
						if (selectedAnimation)
						{
							selectedAnimation.gameObject.SetActive(true);
						}
					}
				}
			}
			else
			{
				unlocked = true;
			}
		}
	}
}
