/*
 * Singleton that keeps one TouchRecord per finger, or per mouse button on mouse devices, and turns
 * them into scene messages. Update refreshes each active record, then broadcasts DragStart to the
 * TriggerTouch object a new touch lands on, Drag to that object while the touch moves, and DragEnd
 * on release, plus Click to whatever lies under a release that stayed within half an inch of its
 * start. Touches that began over a GUI-layer collider send none of these, and NoAction mode
 * suppresses them all. Whether the device is touch or mouse is decided once, by the first touch or
 * mouse press seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchInput : Singleton<TouchInput> {
    public enum TouchMode {
        SelectSceneObjects = 0,
        NoAction = 1
    }  

    private TouchMode m_touchMode = TouchMode.SelectSceneObjects;
    /// <summary>
    /// Setting a different mode clears the click flag; setting the same mode leaves it.
    /// </summary>
    public TouchMode Mode {
        get {
            return m_touchMode;
        }

        set {
            if (m_touchMode != value) {
                m_clickTriggered = false;
                m_touchMode = value;
            }
        }
    }

    private bool m_clickTriggered = false;
    
    /// <summary>
    /// Screen position of the last release that counted as a click.
    /// </summary>
    private Vector2 m_lastClickLocation;
    /// <summary>
    /// Click radius in pixels, CLICK_THRESHOLD inches times dpi; also kept squared for sqrMagnitude
    /// tests.
    /// </summary>
    private float m_clickRadius;
    private float m_clickRadius2;
    private static readonly float CLICK_THRESHOLD = 0.5f; // inches
    /// <summary>
    /// Pixels, compared squared, so any mouse motion over 0.001 px in a frame counts as Moved.
    /// </summary>
    private static readonly float MINIMUM_MOUSE_MOVEMENT = 0.001f;

    /// <summary>
    /// Both stay false until VerifyDeviceType sees input, so until then touch counts come from
    /// Input.touchCount.
    /// </summary>
    private bool m_isMouseDevice = false;
    private bool m_deviceTypeDetermined = false;

    /// <summary>
    /// Records persist across frames and are updated in place, so a caller holding one sees it
    /// change; Update(Touch) copies only Unity's touch fields, leaving start and focus data to
    /// TouchInput.
    /// </summary>
    public class TouchRecord {
        public int fingerId;

        public Vector2 position = Vector2.zero;
        public Vector2 deltaPosition = Vector2.zero;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase = TouchPhase.Ended;

        public GameObject focusObject;
        public Collider focusCollider;
        public Vector2 startPosition = Vector2.zero;
        public Vector3 focusPosition = Vector3.zero;
        public float startTime;
        public bool startedInUIRegion;

        public TouchRecord() {
        }

        public TouchRecord(Touch touch) {
            Update(touch);
        }

        public void Update(Touch touch) {
            fingerId = touch.fingerId;
            position = touch.position;
            deltaPosition = touch.deltaPosition;
            deltaTime = touch.deltaTime;
            tapCount = touch.tapCount;
            phase = touch.phase;
        }
    }
    
    // operators

    public static bool TouchPressed(TouchRecord touch) {
        // A null record counts as not pressed.
        if (touch != null) {
            return ((touch.phase == TouchPhase.Began) || 
                    (touch.phase == TouchPhase.Moved) || 
                    (touch.phase == TouchPhase.Stationary));
        } else {
            return false;
        }
    }

    public static bool TouchTriggered(TouchRecord touch) {
        if (touch != null) {
            return (touch.phase == TouchPhase.Began);
        } else {
            return false;
        }
    }

    public static bool TouchReleased(TouchRecord touch) {
        if (touch != null) {
            return ((touch.phase == TouchPhase.Ended) || 
                (touch.phase == TouchPhase.Canceled));
        } else {
            return false;
        }
    }

    /// <summary>
    /// Casts only against obj, so other colliders in front of it do not block the test.
    /// </summary>
    public bool TouchingObject(TouchRecord touch, Collider obj) {
        bool touching = false;
        RaycastHit hit = CastRay(touch, obj);
        if (hit.collider == obj) {
            touching = true;
        }
        return touching;
    }

    // accessors

    // The array of touches cannot be indexed as an array, because it
    // only contains current touches. indexing it as an array would mean that as
    // touches go away, the meaning of an index in the touch array would change.
    // so, it's exposed here as two methods: touchCount() and GetTouch(int index)
    public int TouchCount() {
        // A mouse counts as one touch, present while the left button is held and on the frame it
        // is released, so the release gets processed.
        int count = 0;
        VerifyDeviceType();
        if (m_isMouseDevice) {
            if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
                count = 1;
            }
        } else {
            count = Input.touchCount;
        }
        return count;
    }

    /// <summary>
    /// Returns the record without refreshing it; null when no record exists yet for that finger or,
    /// on a mouse device, that button index.
    /// </summary>
    public TouchRecord GetTouch(int index) {
        TouchRecord touch = null;
        VerifyDeviceType();
        if (m_isMouseDevice) {
            if (m_currentTouches.ContainsKey(index)) {
                touch = m_currentTouches[index];
            }
        } else {
            Touch iTouch = Input.GetTouch(index);
            if (m_currentTouches.ContainsKey(iTouch.fingerId)) {
                touch = m_currentTouches[iTouch.fingerId];
            }
        }
        return touch; // frame-specific touch data
    }

    /// <summary>
    /// True only during the frame a release counted as a click, whether or not it began over the UI
    /// and in either mode.
    /// </summary>
    public bool ClickTriggered() {
        return m_clickTriggered;
    }

    public Vector2 LastClickLocation() {
        return m_lastClickLocation;
    }

    /// <summary>
    /// Follows index order and returns null when there are no touches or every one began over the
    /// UI.
    /// </summary>
    public TouchRecord GetFirstGameRegionTouch() {
        TouchRecord firstGameRegionTouch = null;
        for (int i = 0; i < TouchCount(); i++) {
            TouchRecord touch = GetTouch(i);
            if (touch != null && !touch.startedInUIRegion) {
                firstGameRegionTouch = touch;
                break;
            }
        }
        return firstGameRegionTouch;
    }

    /// <summary>
    /// E.g. 160 dpi gives an 80 px radius and 6400 squared; a dpi of 0 falls back to 72.
    /// </summary>
    void Awake() {
        m_clickRadius = CLICK_THRESHOLD * (Screen.dpi > 0 ? Screen.dpi : 72.0f);
        m_clickRadius2 = m_clickRadius * m_clickRadius;
    }

    /// <summary>
    /// Keyed by finger id, or by mouse button index on mouse devices; entries are reused when the
    /// same key appears again.
    /// </summary>
    private Dictionary<int, TouchRecord> m_currentTouches = new Dictionary<int, TouchRecord>();
    
    /// <summary>
    /// Tests the screen point against GUI-layer colliders through UICamera.mainCamera, with no
    /// distance limit; false when there is no UI camera.
    /// </summary>
    private bool CheckForUIClick(Vector3 pos)
    {
        Camera uiCamera = UICamera.mainCamera;
        bool ret = false;
        if (uiCamera != null)
        {
            Ray ray = uiCamera.ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, Constants.MakeLayerMask(Constants.Layers.GUI)))
            {
                ret = true;
            }
        }
        
        return ret;
    }

    private TouchRecord UpdateTouch(int index) {
        TouchRecord currentTouch = null;
        VerifyDeviceType();
        // Mouse path: only button indexes 0 to 2 are tracked, and since TouchCount reports at most
        // one touch, Update only passes index 0.
        if (m_isMouseDevice) {
            if (index < 3) {
                if (Input.GetMouseButton(index) || Input.GetMouseButtonUp(index)) {
                    // do some matching to start and end etc.
                    if (m_currentTouches.ContainsKey(index)) {
                        currentTouch = m_currentTouches[index];
                    } else {
                        currentTouch = new TouchRecord();
                        m_currentTouches[index] = currentTouch;
                    }
                    if (currentTouch != null) {
                        // Release is checked before press so a button-up frame ends the touch;
                        // deltaPosition is taken before position is overwritten below.
                        if (Input.GetMouseButtonUp(index)) {
                            currentTouch.phase = TouchPhase.Ended;
                            currentTouch.deltaPosition = (Vector2)Input.mousePosition - currentTouch.position;
                        } else if (Input.GetMouseButtonDown(index)) {
                            currentTouch.phase = TouchPhase.Began;
                            currentTouch.deltaPosition = (Vector2)Vector3.zero;
                            currentTouch.startPosition = (Vector2)Input.mousePosition;
                            currentTouch.startTime = Time.realtimeSinceStartup;
                            currentTouch.position = (Vector2)Input.mousePosition;
                        } else {
                            currentTouch.deltaPosition = (Vector2)Input.mousePosition - currentTouch.position;
                            if (currentTouch.deltaPosition.sqrMagnitude > MINIMUM_MOUSE_MOVEMENT*MINIMUM_MOUSE_MOVEMENT) {
                                currentTouch.phase = TouchPhase.Moved;
                            } else {
                                currentTouch.phase = TouchPhase.Stationary;
                            }
                        }
                        currentTouch.position = (Vector2)Input.mousePosition;
                    }
                }
            }
        } else {
            // Touch path: index must be below Input.touchCount; the record is found by finger id
            // so it survives changes in index order.
            Touch touch = Input.GetTouch(index);
            if (m_currentTouches.ContainsKey(touch.fingerId)) {
                currentTouch = m_currentTouches[touch.fingerId];
                currentTouch.Update(touch);
            } else {
                currentTouch = new TouchRecord(touch);
                m_currentTouches[touch.fingerId] = currentTouch;
            }

        }
        // On Began the gesture start is reset for both paths and the UI test is made once;
        // startedInUIRegion then holds for the whole gesture.
        if (currentTouch != null && currentTouch.phase == TouchPhase.Began) {
            currentTouch.startPosition = currentTouch.position;
            currentTouch.startTime = Time.realtimeSinceStartup;
            currentTouch.focusObject = null;
            currentTouch.startedInUIRegion = CheckForUIClick(currentTouch.position);
        }

        return currentTouch;
    }

    /// <summary>
    /// A default hit, with no collider, is returned when Camera.main is missing or nothing is hit.
    /// </summary>
    private RaycastHit CastRay(TouchRecord touch, Collider specificCollider) {
        RaycastHit result = new RaycastHit();
        if (Camera.main != null) {
            Ray r = Camera.main.ScreenPointToRay(touch.position);

            if (specificCollider != null) {
                specificCollider.Raycast(r, out result, 
                    Camera.main.farClipPlane - Camera.main.nearClipPlane);
            } else {
                // Without a specific collider, the TriggerTouch layer is tried at the touch point,
                // then offset by the click radius right, left, up and down, and the first hit
                // wins. E.g. with an 80 px radius, a finger at (200, 300) also tests (280, 300),
                // (120, 300), (200, 380) and (200, 220).
                int layerMask = Constants.MakeLayerMask(Constants.Layers.TriggerTouch); // try full on first
                float maxDistance = Camera.main.farClipPlane - Camera.main.nearClipPlane;
                if (!Physics.Raycast(r.origin, r.direction, out result, maxDistance, layerMask)) {
                    Vector2 offset = new Vector2(m_clickRadius, 0);
                    r = Camera.main.ScreenPointToRay(touch.position + offset);
                    if (!Physics.Raycast(r.origin, r.direction, out result, maxDistance, layerMask)) {
                        offset.x = -m_clickRadius;
                        r = Camera.main.ScreenPointToRay(touch.position + offset);
                        if (!Physics.Raycast(r.origin, r.direction, out result, maxDistance, layerMask)) {
                            offset.x = 0;
                            offset.y = m_clickRadius;
                            r = Camera.main.ScreenPointToRay(touch.position + offset);
                            if (!Physics.Raycast(r.origin, r.direction, out result, maxDistance, layerMask)) {
                                offset.y = -m_clickRadius;
                                r = Camera.main.ScreenPointToRay(touch.position + offset);
                                Physics.Raycast(r.origin, r.direction, out result, maxDistance, layerMask);
                            }
                        }
                    }
                }
            }
            
            // Debug lines follow the last ray tried and stay for one second.
            if (result.collider) {
                Debug.DrawLine(r.origin, result.point, Color.green, 1);
            } else {
                Debug.DrawRay(r.origin, r.direction, Color.red, 1);
            }

            // If we're not doing a hit test against a specific collider,
            // check what the top-most hit is against the background selection layer.
            if (specificCollider == null &&
                result.collider &&
                result.collider.gameObject.layer != (int)Constants.Layers.TriggerTouch) {
                // A hit on any layer other than TriggerTouch is treated as a miss.
                if (result.collider) {
                    Logger.Log("Hit background: " + result.collider.gameObject.name);
                }
                result = new RaycastHit(); // miss!
            }
        }
        return result;
    }

	// Update is called once per frame
    void Update() {
        // Cleared each frame so ClickTriggered reports only this frame's releases.
        m_clickTriggered = false;
        for (int i = 0; i < TouchCount(); i++) {
            TouchRecord touch = UpdateTouch(i);
            if (touch != null) {
                if (TouchTriggered(touch)) {
                    if (!touch.startedInUIRegion) {
                        Triggered(touch);
                    }
                } else if (TouchPressed(touch) && touch.phase == TouchPhase.Moved) {
                    if (!touch.startedInUIRegion) {
                        Pressed(touch);
                    }
                } else if (TouchReleased(touch)) {
                    // The click flag is set before the UI check, so releases of touches that began
                    // over the UI also register.
                    if ((touch.position - touch.startPosition).sqrMagnitude < m_clickRadius2) {
                        m_clickTriggered = true;
                        m_lastClickLocation = touch.position;
                    }
                    if (!touch.startedInUIRegion) {
                        Released(touch);
                    }
                }
            }
        } 
	}

    /// <summary>
    /// The hit is stored on the record as focus so Drag and DragEnd go to the same object;
    /// BroadcastMessage reaches the object and its children with the record as argument.
    /// </summary>
    void Triggered(TouchRecord touch) {
        if (m_touchMode == TouchMode.SelectSceneObjects) {
            RaycastHit hit = CastRay(touch, null);
            if (hit.collider != null) {
                touch.focusObject = hit.collider.gameObject;
                touch.focusCollider = hit.collider;
                touch.focusPosition = hit.point;
                touch.focusObject.BroadcastMessage("DragStart", touch, 
                                                   SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Only Moved touches reach here, so a stationary touch sends nothing; only touches that got a
    /// focus at their start send Drag.
    /// </summary>
    void Pressed(TouchRecord touch) {
        if (m_touchMode == TouchMode.SelectSceneObjects) {
            if (touch.focusObject) {
                touch.focusObject.BroadcastMessage("Drag", touch, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Focus is cleared after DragEnd. The click ray is cast fresh at the release point, so Click
    /// goes to what lies under the release, not necessarily the focused object, and carries the hit
    /// collider.
    /// </summary>
    void Released(TouchRecord touch) {
        if (m_touchMode == TouchMode.SelectSceneObjects) {
            if (touch.focusObject) {
                touch.focusObject.BroadcastMessage("DragEnd", touch, SendMessageOptions.DontRequireReceiver);
            }
            touch.focusObject = null;
        
            //check for click
            if ((touch.position - touch.startPosition).sqrMagnitude < m_clickRadius2) {
                RaycastHit hit = CastRay(touch, null);
                if (hit.collider != null) {
                    GameObject go = hit.collider.gameObject;
                    go.BroadcastMessage("Click", hit.collider, SendMessageOptions.DontRequireReceiver);
                    Logger.Log("Hit " + go.name);
                }
            }
        }
    }

    /// <summary>
    /// Runs until the first touch or mouse press and is then never re-evaluated; a touch takes
    /// priority when both appear in the same frame.
    /// </summary>
    void VerifyDeviceType() {
        // someone has to do this, but I don't want to do it every frame.
        // every frame I'll just assume I'm right until someone tells me otherwise.
        if (!m_deviceTypeDetermined) {
            if (Input.touchCount > 0) {
                // there are at least 1 touches, so I must be a touch device.
                m_deviceTypeDetermined = true;
                m_isMouseDevice = false;
                Logger.Log("TOUCHSCREEN DETECTED");
            } else if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)) {
                // one of these is depressed, so I must be a mouse device.
                m_deviceTypeDetermined = true;
                m_isMouseDevice = true;
                Logger.Log("MOUSE DETECTED");
            }
        }
    }
}
