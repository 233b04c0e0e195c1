/*
 * Toggle button bound to the InventoryManager checkpoints setting through GetCheckpointsOn and
 * SetCheckpointsOn.
 */
using UnityEngine;

public class ToggleHardcoreModeButton : ToggleButton {
    protected override bool GetOn() {
        return Singleton<InventoryManager>.Instance.GetCheckpointsOn();
    }

	protected override void SetOn(bool on) {
        Singleton<InventoryManager>.Instance.SetCheckpointsOn(on);
    }
}
