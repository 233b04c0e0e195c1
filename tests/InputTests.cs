/*
 * Exercises the input chain from raw device state to InputManager key states. It covers
 * TouchController reading axes and buttons, InputManager's own state machine, and the touch
 * controls, where the mouse acts as one finger on the HUD jump button or as a swipe. Input changes
 * take effect only when frames run, so each step sets input and then runs frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using Style = KnightMotion.MovementStyle;

public class InputTests {
	/// <summary>
	/// The booted InputManager singleton.
	/// </summary>
	static InputManager Keys { get { return Singleton<InputManager>.Instance; } }

	static void Frame() {
		EngineHost.RunFrame();
	}

	[Fact]
	public void TouchControllerTurnsKeysAxesAndTheSavedMappingIntoKeyEvents() {
		Host.Boot();
		new GameObject("Touch Controller").AddComponent<TouchController>();
		Frame();
		Input.SetAxis("Horizontal", -1f);
		Frame();
		// A held axis makes the key Triggered on the first frame and Pressed on the next. Letting
		// go gives ReleaseTriggered, then Released a frame later.
		Assert.Equal(InputManager.KeyEventType.Triggered, Keys.GetKeyStatus(InputManager.KeyType.Left));
		Frame();
		Assert.Equal(InputManager.KeyEventType.Pressed, Keys.GetKeyStatus(InputManager.KeyType.Left));
		Input.SetAxis("Horizontal", 0f);
		Frame();
		Assert.True(Keys.GetReleaseTriggered(InputManager.KeyType.Left));
		Frame();
		Assert.Equal(InputManager.KeyEventType.Released, Keys.GetKeyStatus(InputManager.KeyType.Left));

		// The pad's d-pad counts when the main axis is idle; its vertical is upside down
		Input.SetAxis("DpadVertAlt", 1f);
		Frame();
		// Slide is looked up through ActionToKey, so the check follows the action map rather than
		// a fixed key.
		Assert.True(Keys.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Slide)));
		Input.SetAxis("DpadVertAlt", 0f);
		Frame();

		// A saved mapping replaces the Jump button
		Singleton<InventoryManager>.Instance.SetControllerMapping(InventoryManager.ConfigurableKey.Jump, "space");
		Input.Set("Jump", true);
		Frame();
		// After the remap, the old Jump button no longer presses LogicalJump and space triggers it
		// instead; releasing space reports a release on Button1.
		Assert.False(Keys.GetPressed(InputManager.KeyType.LogicalJump));
		Input.Set("space", true);
		Frame();
		Assert.True(Keys.GetTriggered(InputManager.KeyType.LogicalJump));
		Input.Set("space", false);
		Frame();
		Assert.True(Keys.GetReleaseTriggered(InputManager.KeyType.Button1));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InputManagerKeysGoThroughTriggeredPressedReleasedUntilReset() {
		Host.Boot();
		InputManager keys = Keys;
		Assert.False(keys.AnyKeyPressed());
		// Triggered counts as pressed, EatTriggered clears only the triggered flag, and a None
		// event leaves the key pressed. ReleaseTriggered ends the press, NextFrame turns it into
		// Released, and Reset returns every key to None.
		keys.KeyEvent(InputManager.KeyType.Button2, InputManager.KeyEventType.Triggered);
		Assert.True(keys.GetPressed(InputManager.KeyType.Button2) && keys.AnyKeyPressed());
		keys.EatTriggered(InputManager.KeyType.Button2);
		Assert.False(keys.GetTriggered(InputManager.KeyType.Button2));
		Assert.True(keys.GetPressed(InputManager.KeyType.Button2));
		keys.KeyEvent(InputManager.KeyType.Button2, InputManager.KeyEventType.None);
		Assert.True(keys.GetPressed(InputManager.KeyType.Button2));
		keys.KeyEvent(InputManager.KeyType.Button2, InputManager.KeyEventType.ReleaseTriggered);
		Assert.False(keys.GetPressed(InputManager.KeyType.Button2));
		keys.NextFrame();
		Assert.Equal(InputManager.KeyEventType.Released, keys.GetKeyStatus(InputManager.KeyType.Button2));
		keys.KeyEvent(InputManager.KeyType.Up, InputManager.KeyEventType.Pressed);
		keys.Reset();
		Assert.Equal(InputManager.KeyEventType.None, keys.GetKeyStatus(InputManager.KeyType.Up));
		Assert.False(keys.AnyKeyPressed());
	}

	/// <summary>
	/// Screen points for the finger: OnButton lands on the jump button, and OffButton is clear of
	/// it.
	/// </summary>
	static readonly Vector3 OnButton = new Vector3(640f, 360f, 0f);
	static readonly Vector3 OffButton = new Vector3(1000f, 150f, 0f);

	/// <summary>The HUD's jump button (KeyButton pressed by SlideButtonPresser) under the UI camera, and a swipe reader.</summary>
	static void TouchControls() {
		GameObject ui = Inactive("UI Camera", null);
		// The camera and the button share x and y, so the button lies at the centre of the
		// orthographic view.
		ui.transform.position = new Vector3(0f, -100f, -10f);
		Camera camera = ui.AddComponent<Camera>();
		camera.orthographic = true;
		ui.AddComponent<UICamera>();
		// Set directly so that hit tests use this camera straight away.
		UICamera.currentCamera = camera;
		GameObject button = Box("JumpButton", new Vector3(0f, -100f, 0f), new Vector3(1f, 1f, 1f), Constants.Layers.GUI, false, ui.transform);
		button.AddComponent<KeyButton>().action = Constants.ActionKeyMap.Jump;
		button.AddComponent<SlideButtonPresser>().buttonCollider = button.GetComponent<Collider>();
		SwipeInput swipe = Inactive("Swipe", null).AddComponent<SwipeInput>();
		// A swipe must cover at least 0.3 inches within 0.5 s and stay within 30 degrees of its
		// direction.
		swipe.minimumLengthInches = 0.3f;
		swipe.maximumDuration = 0.5f;
		swipe.maximumAngleError = 30f;
	}

	/// <summary>Touches (the mouse as the touch) and runs the frames the touch takes to reach the key.</summary>
	static void Touch(Vector3 at) {
		Input.mousePosition = at;
		Input.Set("mouse 0", true);
		EngineHost.RunFrames(4);
	}

	static void Move(Vector3 to) {
		Input.mousePosition = to;
		EngineHost.RunFrames(4);
	}

	static void Lift() {
		Input.Set("mouse 0", false);
		EngineHost.RunFrames(4);
	}

	[Fact]
	public void TouchingTheJumpButtonJumpsASwipeDownRollsAndASwipeUpShields() {
		TouchOrbit orbit = null;
		TouchToggle lever = null;
		Assert.True(Load(() => {
			TouchControls();
			// A view that orbits the knight's start on a game-region drag, 5 out on the ground plane
			orbit = Inactive("Orbit view", Root.transform).AddComponent<TouchOrbit>();
			orbit.transform.position = new Vector3(0f, 2f, -5f);
			orbit.lookAt = Inactive("Orbit centre", Root.transform).transform;
			orbit.zoomSpeed = 1f;
			orbit.minRadius = 4f;
			orbit.maxRadius = 8f;
			// A lever switching every fan under its target
			lever = Inactive("Lever", Root.transform).AddComponent<TouchToggle>();
			lever.target = Inactive("Fans", Root.transform);
			lever.target.AddComponent<ToggleSpin>().spinners = new Spin[0];
			Inactive("Fan", lever.target.transform).AddComponent<ToggleSpin>().spinners = new Spin[0];
		}));
		// Load moves the view to z 5, keeping height 2 and the 5-unit ground distance from the
		// centre at the origin.
		Assert.Equal(new Vector3(0f, 2f, 5f), orbit.transform.position);
		Assert.True(RunUntilRunning());
		Touch(OnButton);
		Assert.False(Knight.Grounded);
		Lift();
		Assert.False(Keys.GetPressed(InputManager.KeyType.LogicalJump));
		Assert.True(RunUntilRunning());
		// The button's touch began on the UI: the orbit did not move
		Assert.Equal(new Vector3(0f, 2f, 5f), orbit.transform.position);

		// A swipe down rolls, a swipe up raises the shield
		Touch(OffButton);
		// A 100-pixel drag down starts a slide. Because it began off the UI, it also zooms the
		// orbit out to its maximum of 8, facing the centre along (0, -2, -8).
		Move(OffButton - new Vector3(0f, 100f, 0f));
		Assert.Equal(Style.Slide, Knight.Style);
		Lift();
		Assert.True(Knight.Grounded);
		// Dragging down pushes the view out, up to its farthest
		Assert.Equal(new Vector3(0f, 2f, 8f), orbit.transform.position);
		Assert.Equal(new Vector3(0f, -2f, -8f).normalized, orbit.transform.forward);
		Assert.True(RunUntilRunning());
		Touch(OffButton);
		// A drag up instead sets the knight's attack to ShieldUp.
		Move(OffButton + new Vector3(0f, 100f, 0f));
		Assert.Equal(KnightMotion.AttackType.ShieldUp, Knight.Attack);
		Lift();

		lever.SendMessage("TouchUp");
		// TouchUp toggles the target's ToggleSpin and its child's alike, so two fans end up on.
		Assert.Equal(2, lever.target.GetComponentsInChildren<ToggleSpin>().Count(fan => fan.on));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AFingerSlidingOffTheButtonReleasesItAndSlidingOntoItPressesIt() {
		Assert.True(Load(TouchControls));
		Assert.True(RunUntilRunning());
		Touch(OnButton);
		// The press follows the finger: sliding off releases LogicalJump, and sliding back on
		// presses it again and lifts the knight.
		Assert.True(Keys.GetPressed(InputManager.KeyType.LogicalJump));
		Move(OffButton);
		Assert.False(Keys.GetPressed(InputManager.KeyType.LogicalJump));
		Assert.True(RunUntilRunning());
		Move(OnButton);
		Assert.True(Keys.GetPressed(InputManager.KeyType.LogicalJump));
		Assert.False(Knight.Grounded);
		Lift();
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheOrbitViewCirclesItsTargetWhereverTheTargetStands() {
		Host.Boot();
		Transform target = new GameObject("Orbit centre").transform;
		target.position = new Vector3(10f, 0f, 3f);
		GameObject view = new GameObject("Orbit view");
		view.SetActive(false);
		view.transform.position = new Vector3(10f, 2f, -2f);
		TouchOrbit orbit = view.AddComponent<TouchOrbit>();
		orbit.lookAt = target;
		// An initial angle of half pi turns the view a quarter turn around the target at the same
		// 5-unit distance and height 2, so (10, 2, -2) becomes (15, 2, 3), facing back toward the
		// target.
		orbit.initialAngle = Mathf.PI / 2f;
		view.SetActive(true);
		Frame();
		Assert.Equal(new Vector3(15f, 2f, 3f), view.transform.position);
		Assert.Equal(new Vector3(-5f, -2f, 0f).normalized, view.transform.forward);
		Assert.Empty(EngineHost.Errors);
	}
}
