/*
 * Enables or disables every listed ScrollingUVs component from the single on flag, applied at
 * Start and on ToggleOnOff or SetOnOff. SaveState records the flag at a checkpoint and
 * RestoreState reapplies it.
 */
using UnityEngine;

public class ToggleScrollUVs : CheckpointBehavior {
    public ScrollingUVs[] scrolling;

    public bool on;
    private bool checkpointOn;

    void Start() {
        SetScrolling();
    }

    void ToggleOnOff() {
        on = !on;
        SetScrolling();
    }

    void SetOnOff(bool onOff) {
        on = onOff;
        SetScrolling();
    }

    private void SetScrolling() {
        for (int i = 0; i < scrolling.Length; i++) {
            scrolling[i].enabled = on;
        }
    }

    public override void SaveState() {
        checkpointOn = on;
    }

    public override void RestoreState() {
        on = checkpointOn;
        SetScrolling();
    }
}
