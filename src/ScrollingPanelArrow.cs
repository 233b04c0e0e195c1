using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Arrow widget for ScrollingPanels.
public class ScrollingPanelArrow : MonoBehaviour
{
    public ScrollingPanel scrollingPanel;   // ScrollingPanel that this arrow controls.
    public bool forward = true;             // Direction of this arrow.
    public float initialRepeatDelay;        // Initial repeat delay between selecting a new child.
    public float repeatDelay;               // Repeat delay between selecting a new child.

    /// <summary>
    /// The list is rebuilt on every press, so it reflects which children are active at that moment.
    /// </summary>
    private List<GameObject> selectableChildren = new List<GameObject>();   // All of the selectable children of the panel.
    private float nextScrollTime = 0;       // Next time to scroll.
    private int selectedIndex;              // Current index of the selected item.

    // Select a child when the user clicks on the arrow.
    public void OnPress(bool pressed)
    {
        if (!pressed)
        {
            // Zero means not repeating; Update checks it to stop auto-scroll once the arrow is
            // released.
            nextScrollTime = 0;
        }
        else
        {
            CollectChildren();
            Scroll();
        }
    }

    // "Comparer" for sorting GameObjects by name.
    public static int SortByName(GameObject a, GameObject b)
    {
        return string.Compare(a.name, b.name);
    }
    
    // Collect all of the children in the panel.
    private void CollectChildren()
    {
        selectableChildren.Clear();
        foreach (ScrollingPanelContents child in scrollingPanel.GetComponentsInChildren<ScrollingPanelContents>())
        {
            if (child.IsSelectable && child.gameObject.activeInHierarchy)
            {
                selectableChildren.Add(child.gameObject);
            }
        }
        // Sorting by name matches the order ArrangeChildren uses, so the index steps through
        // neighbouring children.
        selectableChildren.Sort(SortByName);
        for (int i = 0;i < selectableChildren.Count;++i)
        {
            if (selectableChildren[i] == scrollingPanel.SelectedChild)
            {
                // If the selected child is not in the list, the previous index is kept as it was.
                selectedIndex = i;
                break;
            }
        }
    }

    // Select the next child to highlight.
    private void Scroll()
    {
        if (Time.realtimeSinceStartup > nextScrollTime)
        {
            if (forward)
            {
                // The index stops at the ends instead of wrapping.
                if (selectedIndex + 1 < selectableChildren.Count)
                {
                    ++selectedIndex;
                }
            }
            else
            {
                if (selectedIndex - 1 >= 0)
                {
                    --selectedIndex;
                }
            }

            // With no selectable children there is nothing to select.
            if (selectedIndex < selectableChildren.Count)
            {
                scrollingPanel.SelectChild(selectableChildren[selectedIndex],false);
            }
            // The first step waits initialRepeatDelay; every step after that waits repeatDelay.
            if (nextScrollTime == 0)
            {
                nextScrollTime = Time.realtimeSinceStartup + initialRepeatDelay;
            }
            else
            {
                nextScrollTime = Time.realtimeSinceStartup + repeatDelay;
            }
        }
    }

    // Scroll once per frame, if needed.
    void Update()
    {
        if (nextScrollTime > 0)
        {
            Scroll();
        }
    }
}
