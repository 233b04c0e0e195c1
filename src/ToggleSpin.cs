/*
 * Enables or disables every listed Spin component from the on flag, with checkpoint save and
 * restore. When toggleBackAfterSeconds is positive, each toggle schedules one flip back: e.g. with
 * 3, SetOnOff(true) at time 10 turns spinning off again once Time.time passes 13.
 */
using UnityEngine;

public class ToggleSpin : CheckpointBehavior {
    public Spin[] spinners;

    public bool on;
    private bool checkpointOn;

    public float toggleBackAfterSeconds = 0;
    private float toggleBackTime;
    private bool toggled = false;

    void Start() {
        SetSpinning();
    }

    void Update() {
       // Flips once and clears toggled, so SetOnOff(true) on an already spinning object still
       // leads to it turning off.
       if(toggled && toggleBackTime < Time.time &&
           toggleBackAfterSeconds > 0) {
            toggled = false;
            on = !on;
            SetSpinning();
        }
    }

    void ToggleOnOff() {
        toggled = true;
        on = !on;
        SetSpinning();
    }

    void SetOnOff(bool onOff) {
        toggled = true;
        on = onOff;
        SetSpinning();
    }

    private void SetSpinning() {
        for (int i = 0; i < spinners.Length; i++) {
            spinners[i].enabled = on;
        }
        if(toggled && toggleBackAfterSeconds > 0) {
            toggleBackTime = Time.time + toggleBackAfterSeconds;
        }
    }

    public override void SaveState() {
        checkpointOn = on;
    }

    public override void RestoreState() {
        on = checkpointOn;
        SetSpinning();
        // Cleared after SetSpinning, dropping any pending flip back.
        toggled = false;
    }
}
