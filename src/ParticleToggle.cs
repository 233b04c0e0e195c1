/*
 * Controls emission of every listed legacy emitter, either flipping each one's state or setting
 * all of them to one value.
 */
using UnityEngine;

public class ParticleToggle : MonoBehaviour {
	public ParticleEmitter[] emitters;
	private void ToggleOnOff() {
		for (int i = 0; i < emitters.Length; i++) {
			// Each emitter flips on its own, so emitters that start out of step stay out of step.
			emitters[i].emit = !emitters[i].emit;
		}
	}
	private void SetOnOff(bool onOff) {
		for (int i = 0; i < emitters.Length; i++) {
			emitters[i].emit = onOff;
		}
	}
}
