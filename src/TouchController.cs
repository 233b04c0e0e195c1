/*
 * Feeds InputManager one event per logical key each frame from Unity input: Left, Right, Up, Down,
 * Button1 (jump), Button2 (attack), Pause and Back. A key name mapped in InventoryManager takes
 * priority for each configurable key; otherwise directions come from axes, with press edges found
 * by comparing against the previous frame's axis values, and buttons come from named input
 * buttons. It also sets UIManager controller mode from the joystick list.
 */
using UnityEngine;

public class TouchController : MonoBehaviour {
    private float lastHorzAxis;
    private float lastVertAxis;

    private bool usedAltJump = false;
    private bool externalControllerActive = false;

    private bool xperiaPlayHacks = false;

	// Use this for initialization
	void Start () {
        lastHorzAxis = 0;
        lastHorzAxis = 0;

        // Zeroes Unity's input axes so the first frame's edge tests start from rest.
        Input.ResetInputAxes();

        if (SystemInfo.deviceModel.Contains("R800") ||
            SystemInfo.deviceModel.Contains("Z1i")) {
            xperiaPlayHacks = true;
        }
	}
	
	// Update is called once per frame
	void Update () {
        // NextFrame is called before any of this frame's KeyEvent calls.
        InputManager inputManager = Singleton<InputManager>.Instance;
        inputManager.NextFrame();
        // axes
        float horzAxis = Input.GetAxisRaw("Horizontal");
        float vertAxis = Input.GetAxisRaw("Vertical");
        // Raw Vertical wins; only a near-zero reading falls back to DpadVertAlt, then VertAlt,
        // both negated so that their negative readings count as Up.
        if (Mathf.Approximately(vertAxis, 0)) {
            vertAxis = -Input.GetAxis("DpadVertAlt");
            if (Mathf.Approximately(vertAxis, 0)) {
                vertAxis = -Input.GetAxis("VertAlt");
            }
        }
        // Same fallback order for horizontal, without negation.
        if (Mathf.Approximately(horzAxis, 0)) {
            horzAxis = Input.GetAxis("DpadHorzAlt");
            if (Mathf.Approximately(horzAxis, 0)) {
                horzAxis = Input.GetAxis("HorzAlt");
            }
        }

        // A null mapping means the key is not rebound, so the axis or named button below is used
        // instead.
        string leftKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Left);
        string rightKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Right);
        string upKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Up);
        string downKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Down);
        string attackKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Attack);
        string jumpKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Jump);
        string pauseKey = Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Pause);

        if (leftKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Left, KeyEventFromBools(Input.GetKey(leftKey), Input.GetKeyDown(leftKey), Input.GetKeyUp(leftKey)));
        } else {
            // Edge example: horzAxis -1 after 0 gives pressed and down, so Triggered; -1 again
            // gives Pressed; 0 after -1 gives up, so ReleaseTriggered. Any negative value counts,
            // not only -1.
            inputManager.KeyEvent(InputManager.KeyType.Left, KeyEventFromBools(horzAxis < 0, horzAxis < 0 && lastHorzAxis >= 0, horzAxis >= 0 && lastHorzAxis < 0));
        }
        if (rightKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Right, KeyEventFromBools(Input.GetKey(rightKey), Input.GetKeyDown(rightKey), Input.GetKeyUp(rightKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Right, KeyEventFromBools(horzAxis > 0, horzAxis > 0 && lastHorzAxis <= 0, horzAxis <= 0 && lastHorzAxis > 0));
        }
        if (downKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Down, KeyEventFromBools(Input.GetKey(downKey), Input.GetKeyDown(downKey), Input.GetKeyUp(downKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Down, KeyEventFromBools(vertAxis < 0, vertAxis < 0 && lastVertAxis >= 0, vertAxis >= 0 && lastVertAxis < 0));
        }
        if (upKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Up, KeyEventFromBools(Input.GetKey(upKey), Input.GetKeyDown(upKey), Input.GetKeyUp(upKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Up, KeyEventFromBools(vertAxis > 0, vertAxis > 0 && lastVertAxis <= 0, vertAxis <= 0 && lastVertAxis > 0));
        }
        if (jumpKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Button1, KeyEventFromBools(Input.GetKey(jumpKey), Input.GetKeyDown(jumpKey), Input.GetKeyUp(jumpKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Button1, KeyEventFromBools(Input.GetButton("Jump"), Input.GetButtonDown("Jump"), Input.GetButtonUp("Jump")));
        }
        if (attackKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Button2, KeyEventFromBools(Input.GetKey(attackKey), Input.GetKeyDown(attackKey), Input.GetKeyUp(attackKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Button2, KeyEventFromBools(Input.GetButton("Attack"), Input.GetButtonDown("Attack"), Input.GetButtonUp("Attack")));
        }
        if (pauseKey != null) {
            inputManager.KeyEvent(InputManager.KeyType.Pause, KeyEventFromBools(Input.GetKey(pauseKey), Input.GetKeyDown(pauseKey), Input.GetKeyUp(pauseKey)));
        } else {
            inputManager.KeyEvent(InputManager.KeyType.Pause, KeyEventFromBools(Input.GetButton("Pause"), Input.GetButtonDown("Pause"), Input.GetButtonUp("Pause")));
        }

        // Back cannot be remapped and always reads the Back button.
        inputManager.KeyEvent(InputManager.KeyType.Back, KeyEventFromBools(Input.GetButton("Back"), Input.GetButtonDown("Back"), Input.GetButtonUp("Back")));

        // Saved only after all comparisons above, so the next frame compares against this frame's
        // values.
        lastHorzAxis = horzAxis;
        lastVertAxis = vertAxis;

        string[] joysticks = Input.GetJoystickNames();
        if (joysticks != null && System.Array.Exists(joysticks, name => !string.IsNullOrEmpty(name))) {
            // Only a named entry turns on controller mode; an unplugged pad leaves an empty name.
            Singleton<UIManager>.Instance.ControllerMode = true;
        } else {
            Singleton<UIManager>.Instance.ControllerMode = false;
        }
    }

    /// <summary>
    /// Folds three key states into one event: a release wins over everything, a press that started
    /// this frame is Triggered, a held press is Pressed, and anything else, including down without
    /// pressed, is None.
    /// </summary>
    InputManager.KeyEventType KeyEventFromBools(bool pressed, bool down, bool up) {
        InputManager.KeyEventType keyMode = InputManager.KeyEventType.None;
        if (up) {
            keyMode = InputManager.KeyEventType.ReleaseTriggered;
        } else if (pressed) {
            if (down) {
                keyMode = InputManager.KeyEventType.Triggered;
            } else {
                keyMode = InputManager.KeyEventType.Pressed;
            }
        }
        return keyMode;
    }
}
