/*
 * Store tab. If this object has an ArmoryFilterButton, focusing selects that filter. Otherwise
 * focus is redirected to the Focusable on the selection manager's current filter, and this tab
 * drops its own focus.
 */
using UnityEngine;

public class FocusableStoreTab : Focusable {
    public ArmorySelectionManager selectionManager;
    
    private ArmoryFilterButton armoryFilter;
    
    protected override void Start() {
        // armoryFilter must be read before base.Start, because base.Start can call Focus, which
        // uses it.
        armoryFilter = GetComponent<ArmoryFilterButton>();
        base.Start();
    }
    
    public override void Focus( Focusable.Direction fromDirection ) {
        base.Focus (fromDirection);
        if (armoryFilter) {
            armoryFilter.ControllerSelect();
        } else if (selectionManager) {
            Focusable target = selectionManager.GetCurrentFilter().gameObject.GetComponent<Focusable>();
            if (target) {
                target.Focus(fromDirection);
                // The target is focused first and this tab is defocused after, so a focused
                // element exists throughout the handover.
                Defocus(fromDirection);
            }
        }
    }
}
