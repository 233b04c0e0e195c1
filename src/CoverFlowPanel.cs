/*
 * Lays out the scrolling panel's children as a cover flow. Each child's resting local position and
 * its widgets' colours are recorded once. Every sort then scales, pulls inward, tints and
 * re-depths each child by its distance from the scroll position. The closest-child search and
 * child offsets use the recorded resting positions, not the distorted ones, so the effect does not
 * alter selection or snapping. When the base panel reports a new arrangement, ChildrenRearranged
 * records the positions again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoverFlowPanel : ScrollingPanel {

    public float amount;
    public float minimumScaleAmount;
    public Color tintAtDarkest;
    public float tintAdjust;

    /// <summary>
    /// Resting local position of each child; an empty map means nothing has been captured yet.
    /// </summary>
    private Dictionary<GameObject, Vector3> initialPositions = new Dictionary<GameObject, Vector3>();
    /// <summary>
    /// Untinted widget colours; every sort multiplies these by the tint, so the stored value must
    /// stay the original colour and not one already tinted.
    /// </summary>
    private Dictionary<UIWidget, Color> initialColors = new Dictionary<UIWidget, Color>();

    private void SaveInitialPositions(bool saveColor)
    {
        // Does nothing while any position is stored; callers clear the map to force a fresh
        // capture.
        if (initialPositions.Count == 0) {
            ScrollingPanelContents[] children = gameObject.GetComponentsInChildren<ScrollingPanelContents>();

            for (int i = 0; i < children.Length; ++i)
            {
                SaveChildDefault(children[i].gameObject, saveColor);
            }
        }
    }

    private void SaveChildDefault(GameObject child, bool saveColor)
    {
        initialPositions[child] = child.transform.localPosition;
        
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i)
        {
            // When saveColor is false a known widget keeps its stored colour, because its current
            // colour already carries a tint.
            if (saveColor || !initialColors.ContainsKey(widgets[i]))
            {
                initialColors[widgets[i]] = widgets[i].color;
            }
        }
    }

    void Start()
    {
        SaveInitialPositions(true);
    }

    protected override void ChildrenRearranged()
    {
        // Colours are captured only on the first pass; after that widgets are tinted, so only
        // widgets not yet in the map get their colour stored.
        bool alreadyCaptured = (initialPositions.Count != 0);

        initialPositions.Clear();

        SaveInitialPositions(!alreadyCaptured);
    }

    protected override void SortChildren()
    {
        Vector3 scrollPos = ScrollPosition;
        ScrollingPanelContents[] children = gameObject.GetComponentsInChildren<ScrollingPanelContents>();

        for (int i = 0; i < children.Length; ++i)
        {
            GameObject child = children[i].gameObject;

            if (!initialPositions.ContainsKey(child))
            {
                SaveChildDefault(child, true);
            }

            Vector3 offset = initialPositions[child] - scrollPos;

            float offsetMagnitude = offset.magnitude;
            
            //Do scaling
            float value = Mathf.Cos(offsetMagnitude * Mathf.PI / amount);
            // Cosine falloff: scale is 1 at zero offset and cos(pi/2)=0 at amount/2, where
            // minimumScaleAmount takes over; with amount 10, an offset of 5 gives 0, clamped to
            // the minimum.
            float scaleAmount = Mathf.Max(value, minimumScaleAmount);
            child.transform.localScale = new Vector3(scaleAmount, scaleAmount, scaleAmount);
            

            //Do positioning
            Vector3 pos = initialPositions[child];

            //Offset x
            float distance = Mathf.Min(Mathf.Abs(offset.x / amount), 0.5f);
            // The ratio is capped at 0.5, so the factor stays between 1 and cos(pi/4)≈0.707; a
            // child at offset.x = amount lands about 0.707*amount from the scroll position,
            // squeezing far items inward.
            float cosX = Mathf.Cos(distance / 2 * Mathf.PI);
            float thisXAmount = cosX * offset.x;

            pos.x = scrollPos.x + thisXAmount;

            //Offset y
            distance = Mathf.Min(Mathf.Abs(offset.y / amount), 0.5f);
            float cosY = Mathf.Cos(distance / 2 * Mathf.PI);
            float thisYAmount = cosY * offset.y;

            pos.y = scrollPos.y + thisYAmount;

            child.transform.localPosition = pos;

            //Darken layers farther out
            float darkenValue = Mathf.Cos(offsetMagnitude * (1f - tintAdjust) * Mathf.PI / amount);
            // A tintAdjust below 1 stretches the cosine so darkening trails scaling; with
            // tintAdjust 0.5, full tintAtDarkest is reached at offset amount rather than amount/2.
            float darkenValueClamp = Mathf.Max(darkenValue, 0f);
            Color tint = Color.Lerp(tintAtDarkest, Color.white, darkenValueClamp);

            UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
            for (int j = 0; j < widgets.Length; ++j)
            {
                if (!initialColors.ContainsKey(widgets[j]))
                {
                    initialColors[widgets[j]] = widgets[j].color;
                }

                widgets[j].color = initialColors[widgets[j]] * tint;
                // Depth follows scale, so children nearer the centre draw over smaller ones; a
                // scale of 0.85 gives depth 8.
                widgets[j].depth = (int)(scaleAmount * 10);
            }
        }
    }

    protected override GameObject FindClosestChild()
    {
        // Makes sure resting positions exist before they are looked up below.
        SaveInitialPositions(true);

        float closestChildDistSqr = -1f;
        GameObject closestChild = null;

        // The scroll offset is negated per axis to match child positions, mirroring
        // FindChildOffset; an axis that does not scroll is zeroed on both sides so it adds no
        // distance.
        Vector3 scrollPos = ScrollOffset - centerOffset;
        if (!scrollHorizontal)
        {
            scrollPos.x = 0;
        }
        else
        {
            scrollPos.x = -scrollPos.x;
        }

        if (!scrollVertical)
        {
            scrollPos.y = 0;
        }
        else
        {
            scrollPos.y = -scrollPos.y;
        }

        ScrollingPanelContents[] children = gameObject.GetComponentsInChildren<ScrollingPanelContents>();

        for (int i = 0; i < children.Length; ++i)
        {
            if (children[i].IsSelectable)
            {
                Transform childTransform = children[i].transform;
                Vector3 childPos = initialPositions[childTransform.gameObject];

                if (!scrollHorizontal)
                {
                    childPos.x = 0;
                }

                if (!scrollVertical)
                {
                    childPos.y = 0;
                }

                float distSqr = (childPos - scrollPos).sqrMagnitude;
                float selectionZoneSizeSquared = selectionZoneSize * selectionZoneSize;
                // The -1 sentinel makes the first selectable child a candidate; a nonzero
                // selectionZoneSize also requires it inside the zone, so null comes back when no
                // child qualifies.
                if (distSqr < closestChildDistSqr || closestChildDistSqr < 0)
                {
                    if (selectionZoneSize == 0 || distSqr < selectionZoneSizeSquared)
                    {
                        closestChild = childTransform.gameObject;
                        closestChildDistSqr = distSqr;
                    }
                }
            }
        }

        return closestChild;
    }

    protected override Vector3 FindChildOffset(GameObject child)
    {
        // The offset that centres a child is its resting position with x and y negated and z kept.
        Vector3 realPos = initialPositions[child];
        realPos.x = -realPos.x;
        realPos.y = -realPos.y;
        return realPos;
    }
}
