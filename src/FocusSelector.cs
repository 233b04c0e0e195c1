/*
 * Passes focus on to the first entry in potentialFocusTargets that is non-null and active in the
 * hierarchy, so array order sets priority. If no entry qualifies, an error is logged and nothing
 * receives focus. This class never calls base.Focus, so its own focused flag stays false.
 */
using UnityEngine;

public class FocusSelector : Focusable {
	
	public Focusable[] potentialFocusTargets;
	
	public override void Focus( Focusable.Direction fromDirection ) {
		Focusable bestTarget = null;
		
		for (int i = 0; i < potentialFocusTargets.Length; i++) {
			if (potentialFocusTargets[i] && potentialFocusTargets[i].gameObject.activeInHierarchy) {
				bestTarget = potentialFocusTargets[i];
				break;
			}
		}
		if (bestTarget) {
			bestTarget.Focus(fromDirection);
		} else {
			Logger.Error("FocusSelector has nothing to focus on!");
		}
	}
}
