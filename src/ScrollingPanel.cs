using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Scrollable panel.
public class ScrollingPanel : MonoBehaviour
{
    public enum ConstraintType
    {
        SnapToChildren,		// Constrain scrolling to snap to a child.
        ConstrainToBounds,	// Constraint scrolling to stay in the bounds of the children.
        None,				// No constraints on scrolling.
    };

    public bool scrollHorizontal;				// True to allow horizontal scrolling, otherwise false.
    public bool scrollVertical;					// True to allow vertical scrolling, otherwise false.
    public bool useSpring;						// Whether to apply "spring" to panel scrolling.
    public float springAmount;					// How much spring to apply to the scrolling.
    public float momentumAmount;				// How much momentum to apply when scrolling.
    public ConstraintType applyConstraint;		// Whether to apply a constraint the scrolling.
    public bool informChildrenOfSelection;		// Inform children that they have been selected.
    public float selectionZoneSize;				// Zone in size that children will become selected if close to the view when snapping.	
	public bool autoArrangeChildren;			// Automatically arrange children.
	public float autoArrangeDistanceBetweenChildren;	// Distance between children when auto arranging children.
	public Vector3 centerOffset;				// Offset used when centering to place specific things in focus.
    public float maximumScrollDistanceAtEdges;  // Allow an over-scroll by this amount at the edges.

    private UIPanel panel;							// Widget used for scrolling.
    private Plane plane;							// Place to constrain dragged position.
	private Vector3 lastDragPosition;				// Last dragged position to figure out how much to move.
	private Vector3 targetScrollPosition;			// Target to reach when using spring.
	private bool currentlyPressed;					// Whether the panel is currently being dragged.
	private Vector3 currentOffset = Vector3.zero;	// Current scroll offset.
	private Vector3 momentum;						// Momentum used when releasing after dragging.
    private GameObject selectedChild = null;         // Currently selected child.
	private GameObject minimumChild = null;			// Either top or left child depending on orientation.
	private GameObject maximumChild = null;			// Either bottom or right child depending on orientation.

	private static readonly float MOMENTUM_DAMPEN_STRENGTH = 6.0f;
	private static readonly float PASSED_EXTENT_MOMENTUM_DAMPEN_STRENGTH = 25.0f;
	private static readonly float PASSED_EXTENT_SPRING_MULTIPLIER = 4.0f;
	/// <summary>
	/// Offset grows by the same amount as the local position, so ScrollPosition is the panel's
	/// travel with x and y negated to match child coordinates.
	/// </summary>
	public Vector3 ScrollOffset { get { return currentOffset; } }
	public Vector3 ScrollPosition { get { return Vector3.Scale(currentOffset, new Vector3(-1.0f, -1.0f, 1.0f)); } }
    public GameObject SelectedChild { get { return selectedChild; } }
	public GameObject MaxChild { get { return maximumChild; } }
	public GameObject MinChild { get { return minimumChild; } }

	// Fetch the panel when started.
	void Start()
	{
		if (panel == null)
		{
			panel = NGUITools.FindInParents<UIPanel>(gameObject);
            if (!panel)
            {
                Logger.Error("ScrollingPanel must be a child of a UIPanel!");
            }
		}
	}

    // Scroll by a fixed amount.
    public void Scroll(float x, float y)
    {
        if (panel)
        {
            float scrollX = scrollHorizontal ? x : 0;
            float scrollY = scrollVertical ? y : 0;

			// Moving the transform and shifting the clip offset the opposite way keeps the clip
			// window fixed on screen while the contents move under it.
			transform.localPosition += new Vector3(scrollX, scrollY, 0);
            Vector2 clipOffset = panel.clipOffset;
            clipOffset.x -= scrollX;
            clipOffset.y -= scrollY;
            panel.clipOffset = clipOffset;
			// Only the enabled axes are added here, so currentOffset stays zero on an axis that
			// cannot scroll.
			currentOffset.x += scrollX;
			currentOffset.y += scrollY;
        }
    }

    public void Drag( Vector2 delta )
    {
        if (gameObject.activeInHierarchy)
        {
            // Clicks are judged by how far the touch moved, so a drag is not also taken as a click
            // on a child.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0.0f;
            // The ray is cast on the plane fixed at press time; with no hit this frame the drag is
            // ignored rather than jumping.
            if (plane.Raycast(ray,out dist))
            {
                Vector3 currentPosition = ray.GetPoint(dist);
				Vector3 dragAmount = currentPosition - lastDragPosition;
				lastDragPosition = currentPosition;
				// Drag is blended into momentum at 0.67 per event, so a 10 unit drag with
				// momentumAmount 100 adds about 6.7 units.
				momentum = Vector3.Lerp(momentum, momentum + dragAmount * (0.01f * momentumAmount), 0.67f);
                // Drag is in world space and must be converted before it can be applied to the
                // local position.
                Vector3 transformDelta = ConvertOffsetToLocalSpace(dragAmount);
				Scroll(transformDelta.x, transformDelta.y);
				// With spring on, the bounds only set a target and LateUpdate eases toward it;
				// without spring the correction is immediate.
				SnapToBounds(!useSpring);
            }
        }
    }
	
	// Set whether we're pressed or not.
	public void Press(bool pressed)
	{
        if (gameObject.activeInHierarchy)
        {
		    currentlyPressed = pressed;
		    if (pressed)
		    {
			    momentum = Vector3.zero;
			    // The drag plane passes through the hit point and faces the panel, so later drags
			    // measure movement against it.
			    lastDragPosition = UICamera.lastHit.point;
			    plane = new Plane(transform.rotation * Vector3.back, lastDragPosition);
		    }
        }
	}
	
	// Snap to viable bounds, instantly if desired.
	public void SnapToBounds(bool instant)
	{
		if (applyConstraint == ConstraintType.SnapToChildren)
		{
			GameObject closestChild = FindClosestChild();
			SelectChild(closestChild, instant);
			// Extents are null until UpdateExtents finds a selectable child, and then the edge
			// clamp is skipped.
			if (minimumChild != null && maximumChild != null)
			{
				Vector3 newOffset = currentOffset;
				// Child offsets are negated positions, so the clamp range is widened by
				// maximumScrollDistanceAtEdges on both ends.
				Vector3 min = FindChildOffset(minimumChild) - new Vector3(maximumScrollDistanceAtEdges, maximumScrollDistanceAtEdges, 0);
				Vector3 max = FindChildOffset(maximumChild) + new Vector3(maximumScrollDistanceAtEdges, maximumScrollDistanceAtEdges, 0);
				// Only one axis is clamped; with both axes enabled, only horizontal is checked.
				if (scrollHorizontal)
				{
					if (currentOffset.x < min.x)
					{
						newOffset.x = min.x;
						momentum.x = 0.0f;
					}
					else if (currentOffset.x > max.x)
					{
						newOffset.x = max.x;
						momentum.x = 0.0f;
					}
				}
				else if (scrollVertical)
				{
					if (currentOffset.y < min.y)
					{
						newOffset.y = min.y;
						momentum.y = 0.0f;
					}
					else if (currentOffset.y > max.y)
					{
						newOffset.y = max.y;
						momentum.y = 0.0f;
					}
				}
				Vector3 offsetDelta = newOffset - currentOffset;
				Scroll(offsetDelta.x, offsetDelta.y);
			}
		}
        else if (applyConstraint == ConstraintType.ConstrainToBounds)
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			Vector3 constrain = panel.CalculateConstrainOffset(bounds.min, bounds.max);
			Vector3 localConstrain = Vector3.zero;
			localConstrain.x = scrollHorizontal ? constrain.x : 0;
			localConstrain.y = scrollVertical ? constrain.y : 0;
			// A correction of 0.001 or less is ignored so the target does not creep from rounding.
			if (localConstrain.magnitude > 0.001f)
			{
				if (!instant)
				{
					targetScrollPosition = currentOffset + localConstrain;
				}
				else
				{
					Scroll(localConstrain.x, localConstrain.y);
					// After an instant snap the target matches the offset, so the spring has
					// nothing left to do.
					targetScrollPosition = currentOffset;
					momentum = Vector3.zero;
				}
			}
			else
			{
				targetScrollPosition = currentOffset;
			}
        }
	}

    // Select a specific child.
	public void SelectChild( GameObject child, bool instant )
	{
		if (applyConstraint == ConstraintType.SnapToChildren)
		{
			// With no child, the current offset is the target, which gives a zero delta and no
			// movement.
			Vector3 constrain = child ? FindChildOffset(child) + centerOffset : currentOffset;
			if (informChildrenOfSelection)
			{
				// Messages are sent only when the selection changes and only in play mode, because
				// the component also runs in the editor.
				if (selectedChild != child && Application.isPlaying)
                {
					if (selectedChild)
					{
						selectedChild.BroadcastMessage("Deselected",null,SendMessageOptions.DontRequireReceiver);
					}
					if (child)
					{
	                	child.BroadcastMessage("Selected",null,SendMessageOptions.DontRequireReceiver);
					}
				}
                selectedChild = child;
            }
			Vector3 localConstrain = constrain - currentOffset;
			// A squared distance of 0.01 or less, meaning 0.1 units, counts as already centred.
			if (localConstrain.sqrMagnitude > 0.01f)
			{
				if (!instant)
				{
					// Both the spring target and the instant branch include centerOffset.
					targetScrollPosition = constrain;
				}
				else
				{
					Scroll(localConstrain.x, localConstrain.y);
					targetScrollPosition = currentOffset;
					momentum = Vector3.zero;
				}
			}
		}
	}
	
	// Find the closest ScrollingPanelContents to set as selected.
	protected virtual GameObject FindClosestChild()
	{
		float closestDistance = -1.0f;
		GameObject closestChild = null;
		// Offsets have the opposite sign to child positions, so enabled axes are negated to
		// compare them with localPosition.
		Vector3 currentCenterOffset = currentOffset - centerOffset;
		if (!scrollHorizontal)
		{
			currentCenterOffset.x = 0;
		}
		else
		{
			currentCenterOffset.x = -currentCenterOffset.x;
		}
		if (!scrollVertical)
		{
			currentCenterOffset.y = 0;
		}
		else
		{
			currentCenterOffset.y = -currentCenterOffset.y;
		}
        foreach (ScrollingPanelContents contents in gameObject.GetComponentsInChildren<ScrollingPanelContents>())
		{
			if (contents.IsSelectable)
			{
				Transform childTransform = contents.transform;
				Vector3 localChildPosition = childTransform.localPosition;
				if (!scrollHorizontal)
				{
					localChildPosition.x = 0;
				}
				if (!scrollVertical)
				{
					localChildPosition.y = 0;
				}
				float distance = (localChildPosition - currentCenterOffset).sqrMagnitude;
                float selectionZoneSizeSquared = selectionZoneSize * selectionZoneSize;
				// closestDistance starts at -1 to mark that no candidate has been found yet.
				if (distance < closestDistance || closestDistance < 0)
				{
                    // A selectionZoneSize of zero accepts any distance; otherwise only children
                    // inside the zone qualify, so this can return null.
                    if (selectionZoneSize == 0 || distance < selectionZoneSizeSquared)
                    {
                        closestChild = childTransform.gameObject;
                        closestDistance = distance;
                    }
                }
			}
		}
		return closestChild;
	}

    // Convert a child position to a constrained offset.
	protected virtual Vector3 FindChildOffset(GameObject child)
	{
		// The offset that centres a child is its local position negated on x and y; z is kept.
		Vector3 offset = child.transform.localPosition;
		offset.x = -offset.x;
		offset.y = -offset.y;
		return offset;
	}
	
	// Keep the children sorted from most to least visible if ignoring constraints.
	protected virtual void SortChildren()
	{
		
	}
	
	// Allow derived classes to setup whatever is needed to display the children correctly.
	protected virtual void ChildrenRearranged()
	{
		
	}

    // "Comparer" for sorting GameObjects by name.
    public static int SortByName(GameObject a, GameObject b)
    {
        return string.Compare(a.name, b.name);
    }

	// Arrange the children neatly so we can sort them for spinning.
    public void ArrangeChildren()
	{
        List<GameObject> children = new List<GameObject>();
        Utils.IterateChildren(gameObject, delegate(GameObject go)
        {
            // Inactive children are left out, so they keep their place and do not take a slot.
            if (go != gameObject && go.activeInHierarchy)
            {
                children.Add(go);
            }
        }, false);
        // Order comes from names, so the slot a child gets depends on how its name sorts; for
        // example, "Item10" comes before "Item2".
        children.Sort(SortByName);
        for (int i = 0; i < children.Count; ++i)
        {
            Vector3 position = children[i].transform.localPosition;
            if (scrollHorizontal)
            {
                // With a spacing of 100, children land at 0, 100, 200 in sorted order.
                position.x = i * autoArrangeDistanceBetweenChildren;
            }
            if (scrollVertical)
            {
                position.y = i * autoArrangeDistanceBetweenChildren;
            }
            children[i].transform.localPosition = position;
        }
		ChildrenRearranged();
		// Extents are recomputed after moving the children, because the edge clamp depends on
		// their new positions.
		UpdateExtents();
        // A snap is done only when nothing is selected, so a live selection is not moved.
        if (!selectedChild || !selectedChild.activeInHierarchy)
        {
            SnapToBounds(true);
        }
	}

    // Hook up the panel.
    void OnEnable()
    {
        if (panel == null)
        {
            panel = NGUITools.FindInParents<UIPanel>(gameObject);
        }
        StartCoroutine(SelectChildOnEnable());
    }

    // Reselect the current child, ignoring whether closest.
    public void ReselectChild()
    {
        SelectChild(selectedChild, true);
    }

    // Select a child on enable.
    private IEnumerator SelectChildOnEnable()
    {
        // Have to wait for one frame so that all other scripts are initialized properly.
        yield return null;
        if (autoArrangeChildren)
        {
            ArrangeChildren();
        }
        else
        {
            UpdateExtents();
        }
        if (selectedChild && selectedChild.activeInHierarchy)
        {
            GameObject currentSelection = selectedChild;
            // The selection is cleared first so SelectChild sees a change and resends the Selected
            // message.
            selectedChild = null;
            SelectChild(currentSelection, true);
        }
        else
        {
            SnapToBounds(true);
        }
    }

    // Update momentum and mouse input.
    void LateUpdate()
    {
        if (Application.isPlaying)
        {
            float deltaTime = RealTime.deltaTime;
			float dampenStrength = MOMENTUM_DAMPEN_STRENGTH;
			// Past an extent, momentum is damped more strongly (25 instead of 6) and the spring
			// pulls four times harder.
			float springMultiplier = 1.0f;
			if (applyConstraint == ConstraintType.SnapToChildren && minimumChild != null && maximumChild != null)
			{
				Vector3 min = FindChildOffset(minimumChild);
				Vector3 max = FindChildOffset(maximumChild);
				if ((scrollHorizontal && (currentOffset.x < min.x || currentOffset.x > max.x)) ||
					(scrollVertical && (currentOffset.y < min.y || currentOffset.y > max.y)))
				{
					dampenStrength = PASSED_EXTENT_MOMENTUM_DAMPEN_STRENGTH;
					springMultiplier = PASSED_EXTENT_SPRING_MULTIPLIER;
				}
			}
			if (!currentlyPressed)
			{
				// Momentum below a length of 0.01 is set to zero so it stops instead of decaying
				// without end.
				if (momentum.sqrMagnitude > 0.0001f)
				{
					Vector3 delta = NGUIMath.SpringDampen(ref momentum, dampenStrength, deltaTime);
					delta = ConvertOffsetToLocalSpace(delta);
					Scroll(delta.x, delta.y);
					SnapToBounds(!useSpring);
				}
				else
				{
					momentum = Vector3.zero;
				}
	            if (applyConstraint != ConstraintType.None)
	            {
		            const float minDistance = 0.000025f;
	                if (useSpring)
	                {
	                    if ((currentOffset - targetScrollPosition).sqrMagnitude > minDistance)
	                    {
                            Vector3 previousPosition = currentOffset;
		                    Vector3 newPosition = NGUIMath.SpringLerp(currentOffset, targetScrollPosition, springAmount * springMultiplier, deltaTime);
                            // When the spring step drops under 0.005 units it jumps to the target,
                            // so the panel does not creep toward it forever.
                            if ((newPosition - previousPosition).sqrMagnitude < minDistance)
                            {
                                newPosition = targetScrollPosition;
                            }

		                    Vector3 delta = newPosition - previousPosition;
		                    Scroll(delta.x, delta.y);
						
						    // Snapping again while nothing is selected lets the spring pick a
						    // child after settling.
						    if (applyConstraint == ConstraintType.SnapToChildren && selectedChild == null)
						    {
						        SnapToBounds(!useSpring);
						    }
	                    }
	                }
	            }
			}
			else
			{
				// While the panel is held, momentum still decays but moves nothing.
				NGUIMath.SpringDampen(ref momentum, dampenStrength, deltaTime);
			}
			SortChildren();
        }
    }

    // Convert a world space offset into a local space one.
	private Vector3 ConvertOffsetToLocalSpace(Vector3 offset)
	{
		Vector3 v = transform.InverseTransformPoint(offset);
		// Subtracting the transformed origin leaves only rotation and scale, so the offset is
		// converted as a direction and not as a point.
		Vector3 o = transform.InverseTransformPoint(Vector3.zero);
		return v - o;
	}
	
	// Calculate the min and max children relative to the geometry orientation.
	protected virtual void UpdateExtents()
	{
		GameObject newMin = null;
		GameObject newMax = null;
        foreach (ScrollingPanelContents contents in gameObject.GetComponentsInChildren<ScrollingPanelContents>())
		{
			if (contents.IsSelectable)
			{
				Vector3 localChildPosition = FindChildOffset(contents.gameObject);
				if (newMin == null)
				{
					newMin = contents.gameObject;
					newMax = contents.gameObject;
				}
				else
				{
					Vector3 oldMin = FindChildOffset(newMin);
					Vector3 oldMax = FindChildOffset(newMax);
					// Extents are tracked on one axis only; with both axes or neither enabled, the
					// first selectable child is both min and max.
					if (scrollHorizontal && !scrollVertical)
					{
						if (localChildPosition.x < oldMin.x)
						{
							newMin = contents.gameObject;
						}
						else if (localChildPosition.x > oldMax.x)
						{
							newMax = contents.gameObject;
						}
					}
					else if (!scrollHorizontal && scrollVertical)
					{
						if (localChildPosition.y < oldMin.y)
						{
							newMin = contents.gameObject;
						}
						else if (localChildPosition.y > oldMax.y)
						{
							newMax = contents.gameObject;
						}
					}
					else
					{
						// Not supported.
					}
				}
			}
		}
		minimumChild = newMin;
		maximumChild = newMax;
	}
}
