/*
 * Moves this object to a target Transform over seekTime seconds, easing each axis with
 * Mathfx.Coserp from the start position. SeekToTarget accepts a target only when none is held and
 * its type matches respondToTarget or respondToTarget is All; clearing seek ends the loop on its
 * next frame.
 */
using UnityEngine;
using System.Collections;

public class TargetSeeker : CheckpointBehavior {
    public float seekTime;
    [System.Serializable]
    public class SeekTarget {
        public Transform target;
        public TargetType targetType;
    }
    public enum TargetType {
        Coins,
        Gems,
        All
    }

    public TargetType respondToTarget;

    private Transform target;

    private bool seek = true;

    private void SeekToTarget(SeekTarget newTarget) {
        if (target == null) {
            if (newTarget.targetType == respondToTarget || respondToTarget == TargetType.All) {
                target = newTarget.target;
                // Stops any earlier Seek loop, which would otherwise run alongside the new one
                // once Seek sets seek true again.
                StopAllCoroutines();
                StartCoroutine(Seek());
            }
        }
    }

    private IEnumerator Seek() {
        float startTime = Time.time;
        float endTime = startTime + seekTime;
        Vector3 startPosition = transform.position;
        seek = true;

        while (Time.time < endTime && seek) {
            // Runs from 0 to 1 over the seek; e.g. seekTime 2, 0.5 s in: 1 - 1.5/2 = 0.25.
            float step = 1.0f - ((endTime - Time.time) / seekTime);
            Vector3 position;
            position.x = Mathfx.Coserp(startPosition.x, target.position.x, step);
            position.y = Mathfx.Coserp(startPosition.y, target.position.y, step);
            position.z = Mathfx.Coserp(startPosition.z, target.position.z, step);
            transform.position = position;
            yield return null;
        }
        // Clearing target lets SeekToTarget accept the next one.
        target = null;
    }

    private void AbandonTarget() {
        seek = false;
        target = null;
    }

    public override void  RestoreState() {
        target = null;
        seek = false;
    }

    public override void  SaveState() {
    }

    void PoolReset() {
        target = null;
        seek = false;
    }

    
}
