/*
 * Static helpers for walking and searching a transform hierarchy, getting Unix time in seconds,
 * laying out tagged GUI objects against the screen size, and gathering objects tagged as static
 * background. ResizeGUIObjects uses IterateChildren with recursion on, so the root and every
 * object beneath it are checked for the layout tags.
 */
using System;
using UnityEngine;

public class GameObjectUtil
{
    public delegate void ChildHandler(GameObject child);

    /// <summary>
    /// Visits in pre-order: the root first, then each child followed by that child's subtree when
    /// recursive is true. With recursive false, only the root and its direct children are passed
    /// in.
    /// </summary>
    public static void IterateChildren(GameObject gameObject, ChildHandler childHandler, bool recursive) 
    {
        // Make sure we handle the current node first.
        childHandler(gameObject);
        DoIterate(gameObject, childHandler, recursive);
    }
    
    private static void DoIterate(GameObject gameObject, ChildHandler childHandler, bool recursive)
    {
        // Call back with all of our children.
        foreach (Transform child in gameObject.transform)
        {
            childHandler(child.gameObject);
            if (recursive)
            {
                DoIterate(child.gameObject, childHandler, recursive);
            }
        }

    }

    public static long TimeSinceEpoch()
    {
        long epochTicks = new DateTime(1970, 1, 1).Ticks;
        // Subtracts the Unix-epoch tick count from the current UTC ticks and divides by ticks per
        // second, so integer division drops any fraction of a second.
        long epoch = (DateTime.Now.ToUniversalTime().Ticks - epochTicks) / TimeSpan.TicksPerSecond;
        return epoch;
    }    

    /// <summary>
    /// Depth-first search that checks root itself before its children and returns the first match
    /// in hierarchy order, or null when nothing in the subtree has the name.
    /// </summary>
    public static Transform FindChildByNameRecursive(Transform root, string name)
    {
        Transform target = null;
        if (root.name == name)
        {
            target = root;
        }
        else
        {
            foreach (Transform child in root.transform)
            {
                target = FindChildByNameRecursive(child, name);
                if (target != null)
                {
                    break;
                }
            }
        }

        return target;
    }

    public static void ResizeGUIObjects(GameObject root)
    {
        Vector3 screenSize = new Vector3(Screen.width, Screen.height, 1);
        float diagonalLength = screenSize.magnitude;
        IterateChildren(root, delegate(GameObject go)
        {
            bool isTVAware = go.CompareTag("GUIRelativePositionTVAware");
            if( isTVAware || go.CompareTag("GUIRelativePosition"))
            {
                // On TV, positions are read as screen fractions and pulled 0.05 toward the centre;
                // exactly 0.5 stays put. Example: x 0.2 becomes 0.25, then 480 on a 1920-wide
                // screen.
                if (PlatformTools.Instance.IsTV() && isTVAware)
                {
                    float x = go.transform.localPosition.x;
                    float y = go.transform.localPosition.y;

                    if (x < 0.5f)
                    {
                        x += 0.05f;
                    }
                    else if (x > 0.5f)
                    {
                        x -= 0.05f;
                    }

                    if (y < 0.5f)
                    {
                        y += 0.05f;
                    }
                    else if (y > 0.5f)
                    {
                        y -= 0.05f;
                    }


                    Vector3 localPosition = new Vector3(x,y,go.transform.localPosition.z);
                    go.transform.localPosition = localPosition;
                     
                }
                go.transform.localPosition = Vector3.Scale(go.transform.localPosition, screenSize);
            }
            else if(go.CompareTag("GUIRelativeSize"))
            {
                // Scale is multiplied by the length of (width, height, 1), about 2203 for a 1920
                // by 1080 screen.
                go.transform.localScale = go.transform.localScale * diagonalLength;
            }
                
        }, true);
    }

    public static GameObject[] CollectStaticMeshes()
    {

        GameObject[] staticBackgroundObjects = GameObject.FindGameObjectsWithTag("StaticBackground");
        return staticBackgroundObjects;

    }
}
