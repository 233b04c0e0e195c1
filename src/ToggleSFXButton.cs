/*
 * Toggle button bound to the InventoryManager sound setting; after storing it, SetOn also calls
 * AudioManager.ToggleSound.
 */
using UnityEngine;

public class ToggleSFXButton : ToggleButton {
    protected override bool GetOn() {
        return Singleton<InventoryManager>.Instance.GetSoundOn();
    }

	protected override void SetOn(bool on) {
        Singleton<InventoryManager>.Instance.SetSoundOn(on);
        Singleton<AudioManager>.Instance.ToggleSound();
    }
}
