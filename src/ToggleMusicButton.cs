/*
 * Toggle button bound to the InventoryManager music setting; after storing it, SetOn also calls
 * MusicController.ToggleMusic.
 */
using UnityEngine;

public class ToggleMusicButton : ToggleButton {
    protected override bool GetOn() {
        return Singleton<InventoryManager>.Instance.GetMusicOn();
    }

	protected override void SetOn(bool on) {
        Singleton<InventoryManager>.Instance.SetMusicOn(on);
        Singleton<MusicController>.Instance.ToggleMusic();
    }
}
