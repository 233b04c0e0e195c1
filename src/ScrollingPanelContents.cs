using UnityEngine;

// Container for an item inside a scrolling panel that also sends drag events to the scroller.
[ExecuteInEditMode]
public class ScrollingPanelContents : MonoBehaviour
{
    public ScrollingPanel scrollingPanel;
    public bool includeAsSelectableChild;

    public bool IsSelectable { get { return includeAsSelectableChild; } }

    // Find the scrolling panel this is inside.
    void FindPanel()
    {
        if (scrollingPanel == null)
        {
            scrollingPanel = NGUITools.FindInParents<ScrollingPanel>(gameObject);
            if (!scrollingPanel)
            {
                Logger.Error("ScrollingPanelContent must be a child of a ScrollingPanel!");
            }
        }
    }

    // Notify the panel that the press has occurred.
    void OnPress(bool pressed)
    {
        // The panel is found lazily because in edit mode, and before Start, the reference may
        // still be unset.
        FindPanel();
        if (gameObject.activeInHierarchy && scrollingPanel)
        {
            scrollingPanel.Press(pressed);
        }
    }
    
    // Drag scrolling content.
    void OnDrag(Vector2 delta)
    {
        FindPanel();
        if (gameObject.activeInHierarchy && scrollingPanel)
        {
            scrollingPanel.Drag(delta);
        }
    }
}
