using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gameplay level's objects as the scene holds them: under the checkpoint-aware "LevelRoot" the
/// ground, the "Player" (with its colliders, shield and sword volumes as children) and the
/// "MainCamera"; beside it the "Game Flow Controller", CheckpointRegistry and TouchController. Built
/// inactive, fields set, then activated (as a prefab). Load enters the level through GameProgression.
/// </summary>
static partial class LevelScene {
	public const string DefaultLevel = "Get Yourself Learned Part 1";
	/// <summary>Top of the ground; it runs from x = -20 to x = GroundEnd.</summary>
	public const float GroundTop = 0f;
	public const float GroundEnd = 300f;

	public static GameObject Root, Ground, Player, MainCamera, FlowObject;
	public static KnightMotion Knight;
	public static KnightInventory Inventory;
	public static Rigidbody Body;
	public static FollowCameraScript FollowCamera;
	public static GameFlowController Flow;
	public static string SaveFolder;
	/// <summary>How many times the level's scene was built (a reload builds it again).</summary>
	public static int Builds;

	/// <summary>
	/// Boots a fresh game (Startup to Title), registers the level's scene (the objects below plus
	/// what <paramref name="extras"/> adds under Root, while Root is still inactive), goes to the
	/// level, taps to start and runs until the game is running. False when it never got there.
	/// </summary>
	public static bool Load(Action extras = null, string level = DefaultLevel, Action beforeLevel = null) {
		SaveFolder = Host.NewSaveFolder();
		if (!Host.StartGame(SaveFolder) || !EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 600)) {
			return false;
		}
		Builds = 0;
		EngineHost.RegisterScene(level, () => Build(extras));
		if (beforeLevel != null) {
			beforeLevel();
		}
		Singleton<GameProgression>.Instance.GoToLevel(level);
		return TapToStart();
	}

	/// <summary>Waits for the level-ready wait of a (re)load, taps, and runs until the game runs.</summary>
	public static bool TapToStart() {
		GameProgression progression = Singleton<GameProgression>.Instance;
		if (!EngineHost.RunUntil(() => Application.loadedLevelName == progression.GetCurrentLevel() && Knight != null && Time.timeScale == 0f, 900)) {
			return false;
		}
		EngineHost.RunUntil(() => Time.timeScale > 0f, 300);
		Tap();
		return EngineHost.RunUntil(() => progression.IsGameRunning(), 900);
	}

	/// <summary>Runs until the knight runs on the ground (either way).</summary>
	public static bool RunUntilRunning(int maxFrames = 300) {
		return EngineHost.RunUntil(() => Knight && Knight.Grounded && Mathf.Abs(Body.velocity.x) > 0.1f && Time.timeScale > 0f, maxFrames);
	}

	/// <summary>Builds the level's objects (the scene builder).</summary>
	public static void Build(Action extras) {
		Builds++;
		Root = Inactive("Level", null);
		Root.tag = "LevelRoot";
		Root.AddComponent<CheckpointAware>();

		// Deep enough for the three depth lanes (z = 0, 12, 24)
		Ground = Box("Ground", new Vector3((GroundEnd - 20f) / 2f, GroundTop - 0.5f, 12f), new Vector3(GroundEnd + 20f, 1f, 28f), Constants.Layers.SolidToPlayer, false, Root.transform);

		// The knight
		Player = Inactive("Player", Root.transform);
		Player.tag = "Player";
		Player.layer = (int)Constants.Layers.Player;
		Player.transform.position = new Vector3(0f, GroundTop + 1f, 0f);
		Body = Player.AddComponent<Rigidbody>();
		Body.freezeRotation = true;
		CapsuleCollider world = Player.AddComponent<CapsuleCollider>();
		CapsuleCollider normal = Inactive("NormalCollider", Player.transform).AddComponent<CapsuleCollider>();
		normal.gameObject.layer = (int)Constants.Layers.Player;
		normal.radius = 0.5f;
		normal.height = 2f;
		CapsuleCollider slide = Inactive("SlideCollider", Player.transform).AddComponent<CapsuleCollider>();
		slide.gameObject.layer = (int)Constants.Layers.Player;
		slide.center = new Vector3(0f, -0.5f, 0f);
		slide.radius = 0.5f;
		slide.height = 1f;
		GameObject shield = Box("ShieldVolume", Player.transform.position + new Vector3(0.6f, 0f, 0f), new Vector3(0.4f, 2f, 1f), Constants.Layers.Shield, true, Player.transform);
		GameObject sword = Box("SwordVolume", Player.transform.position + new Vector3(1f, 0f, 0f), new Vector3(1.2f, 1f, 1f), Constants.Layers.Weapon, true, Player.transform);
		Inventory = Player.AddComponent<KnightInventory>();
		Inventory.lifeTime = 60f;
		Player.AddComponent<TrackObjectives>();
		Knight = Player.AddComponent<KnightMotion>();
		Knight.normalCollider = normal;
		Knight.slideCollider = slide;
		Knight.worldCollider = world;
		Knight.shieldUpVolume = shield;
		Knight.swordVolume = sword;
		Knight.speed = new Vector3(6f, 0f, 0f);
		Knight.wallMinimumSize = 1f;
		Knight.jumpForce = new Vector3(0f, 10f, 0f);
		Knight.doubleJumpForce = new Vector3(0f, 9f, 0f);
		Knight.wallJumpForce = new Vector3(5f, 10f, 0f);
		Knight.wallJumpStickTime = 0.1f;
		Knight.bouncyPadForce = new Vector3(0f, 14f, 0f);
		Knight.shieldDuration = 0.3f;
		Knight.swordDuration = 0.4f;
		Knight.wallJumpFromFallWindow = 0.2f;
		Knight.wallSlideDrag = 2f;
		Knight.maxFallSpeed = 20f;
		Knight.maxWallSlideSpeed = 3f;
		Knight.minSlideTime = 0.4f;
		Knight.groundDeathTime = 1f;
		Knight.airDeathTime = 1f;
		Knight.pitDeathTime = 1f;
		Knight.knockbackVelocity = new Vector3(-3f, 6f, 0f);

		// The camera, behind and above the knight
		MainCamera = Inactive("MainCamera", Root.transform);
		MainCamera.tag = "MainCamera";
		MainCamera.transform.position = new Vector3(4f, GroundTop + 4f, -12f);
		MainCamera.AddComponent<Camera>();
		FollowCamera = MainCamera.AddComponent<FollowCameraScript>();
		FollowCamera.followTarget = Player.transform;
		FollowCamera.turnAroundDuration = 0.5f;
		FollowCamera.trackingWindowUpY = 2f;
		FollowCamera.trackingWindowDownY = 1f;
		FollowCamera.trackingOffsetDownY = 1f;
		FollowCamera.equalizationTime = new Vector3(0.05f, 0.1f, 0.05f);
		FollowCamera.fallSpeedCutoff = 12f;
		FollowCamera.maxMagnetSpeed = 4f;
		FollowCamera.groundSearchDistance = 2f;
		FollowCamera.wallSearchDistance = 6f;
		FollowCamera.wallSearchMinHeightOffset = -0.5f;
		FollowCamera.wallSearchMaxHeightOffset = 0.5f;
		FollowCamera.shakeSpeed = 10f;
		FollowCamera.shakeJitterFrequency = 40f;
		FollowCamera.shakeJitterMagnitude = 0.05f;
		FollowCamera.shakeResetSpeed = 4f;

		if (extras != null) {
			extras();
		}

		FlowObject = Inactive("Game Flow Controller", null);
		Flow = FlowObject.AddComponent<GameFlowController>();
		Inactive("Checkpoint Registry", null).AddComponent<CheckpointRegistry>();
		Inactive("Touch Controller", null).AddComponent<TouchController>();

		// Everything was built inactive: switch the parts on under the inactive root, then the
		// top objects, so each Awake sees the fields set above.
		GameObject[] built = pending.ToArray();
		pending.Clear();
		foreach (GameObject go in built) {
			if (go.transform.parent != null) {
				go.SetActive(true);
			}
		}
		foreach (GameObject go in built) {
			go.SetActive(true);
		}
	}

	static readonly List<GameObject> pending = new List<GameObject>();

	/// <summary>Keeps an object built with Inactive switched off when the scene starts.</summary>
	public static void StayInactive(GameObject go) {
		pending.Remove(go);
	}

	/// <summary>A new inactive object under the parent (null for the scene's top).</summary>
	public static GameObject Inactive(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		pending.Add(go);
		if (parent != null) {
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	/// <summary>A box collider object at a world position, on a layer, inactive until the scene is activated.</summary>
	public static GameObject Box(string name, Vector3 center, Vector3 size, Constants.Layers layer, bool trigger, Transform parent) {
		GameObject go = Inactive(name, parent ?? (Root ? Root.transform : null));
		go.layer = (int)layer;
		go.transform.position = center;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>A hazard or pickup: a trigger box with a HitObject of the type, standing on the ground at x.</summary>
	public static HitObject Hazard(string name, float x, HitRecord.HitType type) {
		GameObject go = Box(name, new Vector3(x, GroundTop + 1f, 0f), new Vector3(1f, 2f, 1f), Constants.Layers.TriggerPlayer, true, null);
		HitObject hit = go.AddComponent<HitObject>();
		hit.hitType = type;
		return hit;
	}

	/// <summary>A trigger box standing on the ground at x.</summary>
	public static GameObject Trigger(string name, float x, float width = 0.5f) {
		return Box(name, new Vector3(x, GroundTop + 1f, 0f), new Vector3(width, 4f, 2f), Constants.Layers.TriggerPlayer, true, null);
	}

	/// <summary>Runs frames until the condition holds; the test fails when it never does.</summary>
	public static void Until(Func<bool> condition, int maxFrames = 300) {
		Xunit.Assert.True(EngineHost.RunUntil(condition, maxFrames));
	}

	/// <summary>Presses or releases a button through the engine's input (as TouchController reads it).</summary>
	public static void Press(string button, int frames = 1) {
		Input.Set(button, true);
		EngineHost.RunFrames(frames);
		Input.Set(button, false);
		EngineHost.RunFrame();
	}

	/// <summary>A mouse click (press for a frame, release).</summary>
	public static void Tap() {
		Press("mouse 0");
	}
}
