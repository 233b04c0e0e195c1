/*
 * Base for controller-driven UI focus. Each element links to neighbours in four directions, and
 * whichever element is focused polls InputManager in Update. A direction press moves focus to a
 * neighbour, and the Jump key fires Clicked. Subclasses override Focus, Defocus, Clicked and
 * CanAcceptFocus to add visuals or actions, and call base to keep the focused flag correct.
 */
using UnityEngine;

public class Focusable : MonoBehaviour {
    public Focusable focusLeft;
    public Focusable focusRight;
    public Focusable focusUp;
    public Focusable focusDown;
    public bool focusedByDefault = false;
    public UIDialogBox parentDialog;
    public Focusable fallbackOnDisable;
    public bool defocusOnDisable;
    
    private bool focused;
    
    public enum Direction {Left, Right, Up, Down, None};
    
    /// <summary>
    /// Set by Focus and cleared at the end of every Update, this skips input for one update. A
    /// press that hands focus over therefore cannot be handled again by the new element in the same
    /// frame.
    /// </summary>
    private bool justFocused;
    
    public bool Focused {
        get { return focused; }
    }
    
    /// <summary>
    /// True when parentDialog is the top dialog, or when there is no parentDialog and no dialog is
    /// showing. Otherwise input is ignored.
    /// </summary>
    public bool InForeground {
        get
        {
            bool topInDialog = false;
            if (parentDialog != null && Singleton<WindowManager>.Instance.IsDialogTop(parentDialog)) {
                topInDialog = true;
            } else if (parentDialog == null && !Singleton<WindowManager>.Instance.AnyDialogShowing()) {
                topInDialog = true;
            }
            return topInDialog;
        }
    }
    
    public virtual bool CanAcceptFocus() {
        return true;
    }
    
    public virtual void Focus( Direction fromDirection ) {
        focused = true;
        justFocused = true;
    }
    
    public virtual void Defocus( Direction toDirection ) {
        //for animations and such
        focused = false;
    }
    
    public virtual void Clicked() {
        return;
    }
    
    protected virtual void Start() {
        if (focusedByDefault) {
            Focus(Direction.None);
        }
    }
    
    void OnDisable() {
        // This only acts on a focused element that has defocusOnDisable set or a fallback
        // assigned; the fallback is focused with Direction.None.
        if (focused && (defocusOnDisable || fallbackOnDisable != null)) {
            Defocus(Direction.None);
            if (fallbackOnDisable != null) {
                fallbackOnDisable.Focus(Direction.None);
            }
        }
    }
    
    protected virtual void Update() {
        if (focused && !justFocused && InForeground) {
            Focusable target = null;
            Direction targetsFocusDirection = Direction.None;
            Direction theirFocusDirection = Direction.None;
            // The checks run Left, Right, Up, Down in that order, so only the first pressed
            // direction that has an active neighbour counts.
            if (focusLeft && focusLeft.gameObject.activeInHierarchy && Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Left)) {
                target = focusLeft;
                // The target is told the side it was entered from, which is opposite to the press:
                // pressing Left passes Right to the target, while Defocus gets Left.
                targetsFocusDirection = Direction.Right;
                theirFocusDirection = Direction.Left;
            } else if (focusRight && focusRight.gameObject.activeInHierarchy && Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Right)) {
                target = focusRight;
                targetsFocusDirection = Direction.Left;
                theirFocusDirection = Direction.Right;
            } else if (focusUp && focusUp.gameObject.activeInHierarchy && Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Up)) {
                target = focusUp;
                targetsFocusDirection = Direction.Down;
                theirFocusDirection = Direction.Up;
            } else if (focusDown && focusDown.gameObject.activeInHierarchy && Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Down)) {
                target = focusDown;
                targetsFocusDirection = Direction.Up;
                theirFocusDirection = Direction.Down;
            }
            
            // If there is no target or it refuses focus, the same update checks Jump instead.
            if (target != null && target.CanAcceptFocus()) {
                Defocus(theirFocusDirection);
                target.Focus(targetsFocusDirection);
            } else if (Singleton<InputManager>.Instance.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Jump))) {
                Clicked();
            }
        }
        
        justFocused = false;
    }
	
}
