using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets only the nearest in-range controller play each positional looping clip.
/// </summary>
public class LoopingAudioRegistry : Singleton<LoopingAudioRegistry> {
	// Tracks what audioclips have positional controllers and where they are
	private Dictionary<AudioClip, AudioController> positionalControllers = new Dictionary<AudioClip, AudioController>();
	
	// Can you play this positional clip? i.e. Are you the closes one
	// Also registers the controller as the closest is true
	public bool IsClosest(AudioClip clip, AudioController controller) {
		bool closest = false;
		
		// Do this check at the end of AudioManager shutdown
		if (Singleton<AudioManager>.Exists) {
			if (positionalControllers.ContainsKey(clip)) {
				AudioController existing = positionalControllers[clip];
				AudioManager manager = Singleton<AudioManager>.Instance;
				// A missing, inactive or self entry does not block this controller; only its own
				// range matters.
				if (existing == null || existing == controller || (existing != null && !existing.gameObject.activeInHierarchy)) {
					// The dictionary might have it, but it's null/empty
					// Or it's us, since we're in the dictionary
					
					// Make sure we're not playing outside our range
					if (manager.ListenerWithinRange(controller.transform, controller.MaxDistance)) {
						closest = true;
					} else {
						// When out of range the slot is cleared, so the next controller in range
						// can claim it.
						positionalControllers[clip] = null;
					}
				} else {
					// Put existing controller is valid!
					
					if (manager.ListenerWithinRange(existing.transform, existing.MaxDistance)) {
						// The exiting is in range! Compare volumes
						if (manager.ListenerWithinRange(controller.transform, controller.MaxDistance)) {
							float existingSqrDist = manager.Distance2FromListener(existing.transform);
							float newSqrDist = manager.Distance2FromListener(controller.transform);
						
							// Squared distances are compared; on a tie the existing controller
							// keeps the clip.
							if (newSqrDist < existingSqrDist) {
								closest = true;
							}
						}
					} else {
						// Existing isn't in our range so we win!
						if (manager.ListenerWithinRange(controller.transform, controller.MaxDistance)) {
							closest = true;
						} else {
							positionalControllers[clip] = null;
						}
					}
				}
			} else {
				// no one has registered yet so it's us
				closest = true;
			}
			
			if (closest) {
				positionalControllers[clip] = controller;
			}
		}
		
		return closest;
	}
	
	public void ControllerRemoved(AudioClip clip, AudioController controller) {
		// Clears the slot only if this controller is still the owner.
		AudioController owner;
		if (positionalControllers.TryGetValue(clip, out owner) && owner == controller) {
			positionalControllers[clip] = null;
		}
	}
}
