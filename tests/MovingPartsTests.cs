/*
 * Drives the game's moving pieces inside the engine host and checks them through positions, active
 * flags, animation state and captured log text. The pieces are a node walker that follows splines
 * and links, a lever that starts a lift and works a gate, trigger boxes that drop a rock and spawn
 * copies, checkpoint restore, a dragged door, wobbling gates and a magnet. Each test boots the
 * host or loads a level through LevelScene, builds its objects, then steps frames or seconds
 * before asserting. Every test ends by requiring that the host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MovingPartsTests {
	/// <summary>
	/// A null path or link list becomes an empty array, so a node given neither still has non-null
	/// fields.
	/// </summary>
	static TransformNode Node(string name, Vector3 position, Transform[] path = null, TransformNode[] links = null) {
		return LevelScene.Placed<TransformNode>(name, position, n => {
			n.pathNodes = path ?? new Transform[0];
			n.linkedNodes = links ?? new TransformNode[0];
		});
	}

	[Fact]
	public void NodeControllerWalksTheSplineAndOnlyTakesLinkedNodes() {
		Host.Boot();
		var log = Host.CaptureLog();
		// No node links to D, so any later request for D has to be refused.
		TransformNode d = Node("D", new Vector3(8, -4, 0));
		Transform p = LevelScene.Point("P", new Vector3(6, 2, 0));
		// The way into P is taken at twice the speed
		p.gameObject.AddComponent<SplineNodeInfo>().m_speedMultiplier = 2f;
		// C's path runs through P at height 2, so the way from B (y 0) to C (y 0) bends up to P
		// and back down.
		TransformNode c = Node("C", new Vector3(8, 0, 0), new[] { p });
		TransformNode b = Node("B", new Vector3(4, 0, 0), null, new[] { c });
		NodeController walker = LevelScene.Placed<NodeController>("Walker", Vector3.zero, w => {
			w.m_defaultNode = b;
			w.m_movementSpeed = 4f;
		});
		// Five frames let the walker settle on its default node B before anything is selected.
		EngineHost.RunFrames(5);
		Assert.True(b.Selected);
		// Asked for while moving: queued, and taken from B once B is reached.
		walker.SelectNode(c);
		walker.SelectNode(d);
		walker.SelectNode(c);
		float highest = 0f, start = Time.time;
		// Records the highest y reached on the way. A peak between 1.9 and 2.5 shows the walker
		// followed the bend through P rather than a straight line, and the walk must end within
		// 200 frames.
		EngineHost.RunUntil(() => {
			highest = Mathf.Max(highest, walker.transform.position.y);
			return (walker.transform.position - c.transform.position).magnitude < 0.01f;
		}, 200);
		Assert.Equal(c.transform.position, walker.transform.position);
		Assert.InRange(highest, 1.9f, 2.5f);
		// The rest of the way to B (0.83 s), then to P (2.83 at 8: 0.35 s) and C (2.83 at 4: 0.71 s)
		Assert.InRange(Time.time - start, 1.85f, 1.95f);
		Assert.True(c.Selected);
		Assert.False(b.Selected);

		// D is not linked to C: the walker stays at C.
		walker.SelectNode(b);
		// The walker is three frames into its move back to B when D is asked for. B links only to
		// C, so the walker finishes at B and logs the refusal.
		EngineHost.RunFrames(3);
		walker.SelectNode(d);
		EngineHost.RunFrames(90);
		Assert.Equal(b.transform.position, walker.transform.position);
		Assert.Contains("The node 'B' is not linked to node 'D'", log.ToString());
		Assert.True(b.Selected);
		Assert.False(d.Selected);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A 1 by 4 by 1 box at x, centred at height 1 on the touch-trigger layer, so its left face
	/// sits at x minus 0.5 where the running player first meets it.
	/// </summary>
	static GameObject Touch(string name, float x) {
		return LevelScene.Box(name, new Vector3(x, 1f, 0f), new Vector3(1f, 4f, 1f), Constants.Layers.TriggerTouch, true, null);
	}

	/// <summary>
	/// Counts instantiated copies of a prefab by the "(Clone)" suffix that Unity adds to their
	/// names.
	/// </summary>
	static int Copies(string name) {
		return Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
	}

	[Fact]
	public void TheKnightsTouchMovesAPlatformOpensAndClosesAGateDropsARockAndSpawnsThings() {
		// These are filled inside the load callback so the asserts can reach objects built during
		// level set-up.
		GameObject platform = null, bars = null, rock = null, balloon = null;
		Assert.True(LevelScene.Load(() => {
			Transform root = LevelScene.Root.transform;
			// The gate is created inactive, so the components added below only wake when the level
			// activates, after their fields are set.
			GameObject gate = LevelScene.Inactive("Gate", root);
			gate.transform.position = new Vector3(60f, 1f, 0f);
			GateControl gc = gate.AddComponent<GateControl>();
			gc.initialState = GateControl.State.Closed;
			gc.animator = gate.AddComponent<Animation>();
			gc.animator.AddClip(new AnimationClip { name = "open" }, "open");
			gc.animator.AddClip(new AnimationClip { name = "close" }, "close");
			// The bars are the gate's collision. Their active flag is how the asserts tell a
			// closed gate (active) from an open one (inactive).
			gc.collision = bars = LevelScene.Inactive("Bars", gate.transform);

			GameObject path = LevelScene.Inactive("Lift", root);
			platform = LevelScene.Inactive("Platform", path.transform);
			platform.transform.position = new Vector3(9f, 5f, 0f);
			FollowPath follow = path.AddComponent<FollowPath>();
			follow.start = LevelScene.Point("Start", new Vector3(8f, 3f, 0f), path.transform);
			follow.end = LevelScene.Point("End", new Vector3(12f, 3f, 0f), path.transform);
			follow.attachedObjects = new[] { platform.transform };
			follow.speed = 4f;
			follow.onAtStart = false;
			// When the lift reaches its end it notifies the gate, which then closes the bars
			// again.
			follow.completedPathMessageRecipient = gate;

			// Touching the lever at x 5 reaches both the lift and the gate, starting one and
			// opening the other; deleteOnUse makes it fire once.
			CollisionToggle toggle = Touch("Lever", 5f).AddComponent<CollisionToggle>();
			toggle.targets = new[] { path, gate };
			toggle.deleteOnUse = true;

			rock = LevelScene.Inactive("Rock", root);
			rock.transform.position = new Vector3(40f, 4f, 0f);
			LevelScene.BoxOn(rock, Vector3.one, false);
			LevelScene.BodyOn(rock, true);
			FallingRockControl fall = rock.AddComponent<FallingRockControl>();
			fall.rockRenderer = rock.AddComponent<MeshRenderer>();
			CollisionActivator activator = Touch("Rock trigger", 14f).AddComponent<CollisionActivator>();
			activator.sendToTarget = rock;

			// Spawns one Imp at the ambush spot raised by one unit and removes it after 0.5 s. The
			// 10 s cooldown keeps a single pass of the player to one copy.
			SpawnObjectsOnTrigger spawn = Touch("Ambush", 18f).AddComponent<SpawnObjectsOnTrigger>();
			spawn.spawnObjects = new[] { LevelScene.Prefab("Imp") };
			spawn.spawnObjectsOffset = new[] { Vector3.up };
			spawn.spawnLocs = new[] { LevelScene.Point("Ambush spot", new Vector3(30f, 0f, 0f), root).gameObject };
			spawn.deleteInSeconds = 0.5f;
			spawn.cooldown = 10f;

			Touch("Sparker", 20f).AddComponent<EffectSpawn>().effectToSpawn = LevelScene.Prefab("Spark");
			balloon = Touch("Balloon", 22f);
			balloon.AddComponent<DieOnCollision>().deathFX = LevelScene.Prefab("Pop");
		}));
		Transform player = LevelScene.Player.transform;
		Assert.True(bars.activeSelf);
		// Before any touch the platform sits at (9, 3, 0), on the Start–End line at y 3, not at
		// the y 5 it was placed with.
		Assert.Equal(new Vector3(9f, 3f, 0f), platform.transform.position);

		// The bars go off once the player reaches the lever box, which spans x 4.5 to 5.5; this
		// gives the expected range of 4 to 5.1.
		Assert.True(EngineHost.RunUntil(() => !bars.activeSelf, 120));
		Assert.InRange(player.position.x, 4f, 5.1f);
		EngineHost.RunSeconds(0.5f);
		// Worked example: 0.5 s at speed 4 moves the platform 2 units, from x 9 to about 11.
		Assert.InRange(platform.transform.position.x, 10.7f, 11.3f);
		// The gate closes only after the lift has finished at End, (12, 3, 0).
		Assert.True(EngineHost.RunUntil(() => bars.activeSelf, 60));
		Assert.Equal(new Vector3(12f, 3f, 0f), platform.transform.position);

		// The rock shows itself when the player reaches its trigger box at x 14.
		Assert.True(EngineHost.RunUntil(() => rock.GetComponent<Renderer>().enabled, 120));
		Assert.InRange(player.position.x, 13f, 14.1f);
		Assert.True(EngineHost.RunUntil(() => Copies("Imp") == 1, 120));
		// The ambush spot (30, 0, 0) plus the (0, 1, 0) offset gives (30, 1, 0).
		Assert.Equal(new Vector3(30f, 1f, 0f), Object.FindObjectsOfType<Transform>().Single(t => t.name == "Imp(Clone)").position);
		Assert.True(EngineHost.RunUntil(() => Copies("Spark") > 0, 60));
		// 19.5 is the Sparker box's left face (x 20 minus half its width of 1), where the player
		// coming from the left touches it first.
		Assert.Equal(19.5f, Object.FindObjectsOfType<Transform>().First(t => t.name == "Spark(Clone)").position.x);
		Assert.True(EngineHost.RunUntil(() => !balloon.activeSelf, 60));
		// The balloon dies on contact and leaves exactly one Pop effect.
		Assert.Equal(1, Copies("Pop"));
		EngineHost.RunSeconds(0.5f);
		// After the Imp's 0.5 s lifetime no copy remains, and by then the rock is inactive too.
		Assert.Equal(0, Copies("Imp"));
		Assert.False(rock.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ObjectsRemovedThroughTheRegistryComeBackOnRestoreAndADoorIsDraggedWithinItsRange() {
		Host.Boot();
		// The root is tagged and made checkpoint-aware while inactive, so the crate, ghost and
		// smoke under it are in place when it activates.
		GameObject level = new GameObject("Level");
		level.SetActive(false);
		level.tag = "LevelRoot";
		level.AddComponent<CheckpointAware>();
		GameObject crate = LevelScene.Point("Crate", Vector3.zero, level.transform).gameObject;
		crate.AddComponent<DieOnHitComplete>();
		GameObject ghost = LevelScene.Point("Ghost", new Vector3(0f, 5f, 0f), level.transform).gameObject;
		LevelScene.BoxOn(ghost, Vector3.one, true);
		ghost.AddComponent<DieOnCollision>();
		GameObject smoke = LevelScene.Point("Smoke", Vector3.zero, level.transform).gameObject;
		smoke.AddComponent<DieAfterTime>().lifeTime = 100f;
		level.SetActive(true);
		// The spark and the ball are created outside the level root.
		GameObject spark = new GameObject("Spark");
		spark.AddComponent<DieAfterTime>().lifeTime = 0.5f;
		GameObject ball = new GameObject("Ball");
		// The ball starts 3 units above the ghost's trigger box and is expected to fall into it,
		// which kills the ghost.
		ball.transform.position = new Vector3(0f, 8f, 0f);
		LevelScene.BoxOn(ball, Vector3.one, false);
		LevelScene.BodyOn(ball, false);

		DoorControl door = LevelScene.Placed<DoorControl>("Door", new Vector3(40f, 0f, 0f), d => {
			LevelScene.BodyOn(d.gameObject, true, false);
			// The door moves 0.01 world units per pixel of mouse movement. It stays within 3 units
			// above its start, with no sideways freedom.
			d.dragSpeed = 0.01f;
			d.maxOffset = new Vector2(0f, 3f);
		});
		// A jelly's control points hang on its controller; a loose one falls, kept in its Z plane.
		GameObject tip = LevelScene.Point("Tip", new Vector3(60.5f, 3f, 0f)).gameObject;
		GameObject loose = LevelScene.Point("Loose", new Vector3(70f, 3f, 1f)).gameObject;
		PhysicsMesh jelly = LevelScene.Placed<PhysicsMesh>("Jelly", new Vector3(60f, 3f, 0f), j => {
			j.controller = j.gameObject;
			j.controlPoints = new[] { tip };
		});
		LevelScene.Placed<PhysicsMesh>("Loose jelly", Vector3.zero, j => j.controlPoints = new[] { loose });
		CheckpointRegistry registry = Singleton<CheckpointRegistry>.Instance;
		EngineHost.RunFrames(2);
		// This push is along z only, and the later assert shows it leaves the loose point's z at
		// 1.
		loose.rigidbody.velocity = new Vector3(0f, 0f, 5f);
		jelly.transform.position = new Vector3(62f, 4f, 0f);
		// The checkpoint is taken with every object alive, so the crate and ghost removed after it
		// must come back.
		registry.SetCheckpoint();
		crate.SendMessage("HitComplete", true);
		Assert.True(EngineHost.RunUntil(() => !ghost.activeSelf, 60));
		Assert.False(crate.activeSelf);
		EngineHost.RunSeconds(0.6f);
		// Unity's == null is true for destroyed objects, so this shows the spark outside the level
		// was destroyed after its 0.5 s.
		Assert.True(spark == null);

		registry.RestoreCheckpoint();
		Assert.True(crate.activeSelf);
		Assert.True(ghost.activeSelf);
		Assert.False(smoke.activeSelf);

		// Worked example: the tip starts 0.5 to the right of the jelly at (60, 3, 0). Moving the
		// jelly to (62, 4, 0) carries the tip to (62.5, 4, 0).
		Assert.Equal(new Vector3(62.5f, 4f, 0f), tip.transform.position);
		Assert.True(loose.transform.position.y < 0f);
		Assert.Equal(1f, loose.transform.position.z);

		Input.mousePosition = new Vector3(100f, 100f, 0f);
		// TouchDown at mouse (100, 100) starts the drag, and the mouse button must then be held
		// down.
		door.SendMessage("TouchDown");
		Input.Set("mouse 0", true);
		Input.mousePosition = new Vector3(300f, 200f, 0f);
		EngineHost.RunFrame();
		// Worked example: the mouse rose 100 pixels, and 100 times 0.01 is 1 unit, so y goes from
		// 0 to 1. The 200-pixel sideways move is dropped because the x range is 0.
		Assert.Equal(new Vector3(40f, 1f, 0f), door.transform.position);
		Input.mousePosition = new Vector3(300f, 900f, 0f);
		EngineHost.RunFrame();
		// The further 700 pixels would add 7 units, but y stops at the 3-unit limit.
		Assert.Equal(new Vector3(40f, 3f, 0f), door.transform.position);
		Assert.False(door.rigidbody.useGravity);
		Input.Set("mouse 0", false);
		EngineHost.RunFrame();
		// Gravity is off while the door is dragged and comes back on once the button is released.
		Assert.True(door.rigidbody.useGravity);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A closed gate at x whose wobble clip (0.25 s) has the given wrap mode; the close pose is held.</summary>
	static Animation WobblyGate(float x, WrapMode wobble) {
		GameObject gate = LevelScene.Inactive("Gate", LevelScene.Root.transform);
		gate.transform.position = new Vector3(x, 1f, 0f);
		GateControl gc = gate.AddComponent<GateControl>();
		Animation anim = gc.animator = gate.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "open" }, "open");
		// The close clip clamps forever, so once played it stays on its last frame and still
		// reports playing, with normalized time at or past 1.
		anim.AddClip(new AnimationClip { name = "close", wrapMode = WrapMode.ClampForever }, "close");
		anim.AddClip(new AnimationClip { name = "wobble", length = 0.25f, wrapMode = wobble }, "wobble");
		gc.initialState = GateControl.State.Closed;
		gc.wobbleAnimationName = "wobble";
		// With the gate at 20, the player past x 29 is more than 8 beyond it, and from there the
		// gate must rest closed.
		gc.wobbleDistance = 8f;
		gc.wobbleHeightTolerance = 3f;
		return anim;
	}

	[Fact]
	public void AClosedGateWobblesAgainAndAgainWhileTheKnightIsNearAndRestsClosed() {
		Animation[] gates = null;
		// The two gates at the same spot differ only in the wobble clip's wrap mode. A
		// ClampForever clip keeps reporting playing unless stopped, so each wobble ending within
		// 15 frames holds for both modes.
		Assert.True(LevelScene.Load(() => gates = new[] { WobblyGate(20f, WrapMode.Once), WobblyGate(20f, WrapMode.ClampForever) }));
		foreach (Animation anim in gates) {
			for (int wobbles = 0; wobbles < 3; wobbles++) {
				// Each of three wobbles must start within 150 frames and end within 15.
				Assert.True(EngineHost.RunUntil(() => anim.IsPlaying("wobble"), 150));
				Assert.True(EngineHost.RunUntil(() => !anim.IsPlaying("wobble"), 15));
			}
		}
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 29f, 150));
		EngineHost.RunSeconds(0.5f);
		foreach (Animation anim in gates) {
			Assert.True(anim.IsPlaying("close"));
			Assert.True(anim["close"].normalizedTime >= 1f);
		}
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AMagnetSwitchedOffLetsGoOfEverythingInsideAndSwitchedOnPullsItAllAgain() {
		Host.Boot();
		Magnet magnet = LevelScene.Placed<Magnet>("Magnet", new Vector3(0f, 5f, 0f), m => {
			// The 8 by 8 trigger box around the magnet takes in both orbs placed at x −2 and 2.
			LevelScene.BoxOn(m.gameObject, new Vector3(8f, 8f, 1f), true);
			m.magnetPoint = m.transform;
			m.magnetParent = m.gameObject;
		});
		Rigidbody[] orbs = new[] { -2f, 2f }.Select(x => LevelScene.Placed<MagnetManager>("Orb", new Vector3(x, 5f, 0f), o => {
			LevelScene.BoxOn(o.gameObject, Vector3.one * 0.5f, true);
			LevelScene.BodyOn(o.gameObject, false);
		}).rigidbody).ToArray();
		EngineHost.RunFrames(3);
		// Held orbs have gravity off and released ones have it on, so useGravity tells held from
		// free.
		Assert.All(orbs, o => Assert.False(o.useGravity));
		// BroadcastMessage reaches every component on the magnet and its children.
		magnet.gameObject.BroadcastMessage("SetOnOff", false);
		EngineHost.RunFrames(3);
		Assert.All(orbs, o => Assert.True(o.useGravity));
		// Toggling from off switches the magnet back on, and it takes hold of both orbs again.
		magnet.gameObject.BroadcastMessage("ToggleOnOff");
		EngineHost.RunFrames(3);
		Assert.All(orbs, o => Assert.False(o.useGravity));
		Assert.Empty(EngineHost.Errors);
	}
}
