/*
 * Turns a touch that begins outside the UI region into directional key events for InputManager.
 * Update adopts the first such touch in its Began phase, then follows it while it stays pressed:
 * once it has moved a tenth of the minimum length its direction is classified, a non-matching
 * direction drops it, and at the full minimum length a Triggered event goes out for the matching
 * key. The following Update sends ReleaseTriggered, so each swipe is a one-frame key press. With
 * repeatKey the touch is kept and fires again each time repeatKeyDelay passes.
 */
using UnityEngine;

public class SwipeInput : MonoBehaviour {
    public float minimumLengthInches;
    public float maximumDuration;
    /// <summary>
    /// Degrees, compared with Vector2.Angle against each of the four axis directions.
    /// </summary>
    public float maximumAngleError;
    public bool repeatKey = false;
    public float repeatKeyDelay;

    private float minimumLength2;
    private float angleTestLength2;
    private TouchInput.TouchRecord currentTouch;
    private InputManager.KeyType currentKey;
    private bool keyDown = false;

    private float lastRepeatTime;

    private enum Direction {
        Invalid = 0,
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// Lengths are held squared so Update can compare them with sqrMagnitude; e.g. 160 dpi and 0.5
    /// inches give 80 px, minimumLength2 6400 and angleTestLength2 64 (8 px). A Screen.dpi of 0
    /// falls back to 72.
    /// </summary>
    void Start() {
        float dpi = (Screen.dpi > 0) ? Screen.dpi : 72f;
        float minLength = dpi * minimumLengthInches;
        minimumLength2 = minLength * minLength;
        angleTestLength2 = (minLength * 0.1f) * (minLength * 0.1f);
    }

    void Update () {
        // The release goes out one Update after the trigger, before any new event can be sent.
        if (keyDown) {
            Singleton<InputManager>.Instance.KeyEvent(currentKey, InputManager.KeyEventType.ReleaseTriggered);
            keyDown = false;
        }
        if (currentTouch == null) {
            int count = Singleton<TouchInput>.Instance.TouchCount();
            for (int i = 0; i < count; i++) {
                TouchInput.TouchRecord touch = Singleton<TouchInput>.Instance.GetTouch(i);
                if (touch != null && !touch.startedInUIRegion && TouchInput.TouchTriggered(touch)) {
                    currentTouch = touch;
                    // -1 marks that no repeat has fired yet, so the first swipe is timed against
                    // maximumDuration.
                    lastRepeatTime = -1f;
                    break;
                }
            }
        } else {
            float duration = Time.realtimeSinceStartup - currentTouch.startTime;
            bool timedIn = duration < maximumDuration;
            // After the first repeat-mode fire only the gap since the last fire matters, and
            // maximumDuration no longer limits the touch.
            if (repeatKey && lastRepeatTime > 0) {
                float repeatDuration = Time.realtimeSinceStartup - lastRepeatTime;
                timedIn = repeatDuration > repeatKeyDelay;
            }
            if (TouchInput.TouchPressed(currentTouch) && timedIn) {
                Vector2 motionDelta = currentTouch.position - currentTouch.startPosition;
                // Below a tenth of the minimum length the direction is not tested, so a small
                // wobble at the start does not cancel the swipe.
                if (motionDelta.sqrMagnitude > angleTestLength2) {
                    Direction dir = CalculateDirection(motionDelta);
                    // A dropped touch is not picked up again, since Update only adopts touches in
                    // their Began phase.
                    if (dir == Direction.Invalid) {
                        currentTouch = null;
                    } else {
                        if (motionDelta.sqrMagnitude >= minimumLength2) {
                            // The delta is measured from the start point, so in repeat mode a held
                            // swipe keeps firing the direction of its total motion.
                            if (repeatKey) {
                                lastRepeatTime = Time.realtimeSinceStartup;
                            } else {
                                currentTouch = null;
                            }
                            currentKey = DirectionToKey(dir);
                            Singleton<InputManager>.Instance.KeyEvent(currentKey, InputManager.KeyEventType.Triggered);
                            keyDown = true;
                        }
                    }
                }
            } else if (!TouchInput.TouchPressed(currentTouch)) {
                // A touch still held past its time limit stays current and blocks other touches
                // until it lifts.
                currentTouch = null;
            }
        }
    }

    /// <summary>
    /// Callers pass only valid directions; Invalid would map to Left.
    /// </summary>
    private InputManager.KeyType DirectionToKey(Direction dir) {
        InputManager.KeyType key = InputManager.KeyType.Left;
        switch (dir) {
        case Direction.Left:
            key = InputManager.KeyType.Left;
            break;
        case Direction.Right:
            key = InputManager.KeyType.Right;
            break;
        case Direction.Up:
            key = InputManager.KeyType.Up;
            break;
        case Direction.Down:
            key = InputManager.KeyType.Down;
            break;
        }
        return key;
    }

    /// <summary>
    /// Touch positions grow rightward and upward, so (-1,0) is Left and (0,1) is Up. Each angle is
    /// 0 to 180 degrees and the first match wins, so a maximumAngleError of 45 or more lets a
    /// diagonal land on the earlier direction.
    /// </summary>
    private Direction CalculateDirection(Vector2 motionDelta) {
        Vector2 leftVector = new Vector2(-1, 0);
        Vector2 rightVector = new Vector2(1, 0);
        Vector2 upVector = new Vector2(0, 1);
        Vector2 downVector = new Vector2(0, -1);

        // Example with maximumAngleError 30: a delta of (10, -3) is about 163 degrees from (-1,0),
        // so Left fails, and about 16.7 degrees from (1,0), so Right matches.
        Direction dir = Direction.Invalid;
        if (Mathf.Abs(Vector2.Angle(leftVector, motionDelta)) <= maximumAngleError) {
            dir = Direction.Left;
        } else if (Mathf.Abs(Vector2.Angle(rightVector, motionDelta)) <= maximumAngleError) {
            dir = Direction.Right;
        } else if (Mathf.Abs(Vector2.Angle(upVector, motionDelta)) <= maximumAngleError) {
            dir = Direction.Up;
        } else if (Mathf.Abs(Vector2.Angle(downVector, motionDelta)) <= maximumAngleError) {
            dir = Direction.Down;
        }
        return dir;
    }
}
