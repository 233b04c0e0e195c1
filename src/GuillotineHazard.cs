/*
 * On Start, sets the target y of the guillotine's position tween to the high or low value,
 * depending on the chosen height.
 */
using UnityEngine;

public class GuillotineHazard : MonoBehaviour {

    public enum Height {
        Upper,
        Lower
    }

    public Height height;
    public float highYPos;
    public float lowYPos;

    TweenPosition tween;

    // Use this for initialization
    void Start () {
        // Uses the first TweenPosition found on this object or its children. Only the y of its end
        // point is changed.
        tween = GetComponentInChildren<TweenPosition>();
        if (height == Height.Upper)
        {
            tween.to.y = highYPos;
        } else {
            tween.to.y = lowYPos;
        }
    }
}
