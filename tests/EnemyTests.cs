/*
 * Builds small levels through LevelScene, places enemies and hazards in them, and runs frames with
 * EngineHost until the knight reaches each one. Each test then checks who loses: the hazard is
 * disabled by the sword or shield, or the knight's style turns to Death. Goblin and Hazard create
 * their objects inactive under LevelScene.Root and wire every field before returning. The knight
 * runs toward larger x, positions are world units, and the frame limits given to RunUntil bound
 * how long each event may take. Every test ends by requiring no engine errors.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests {
	/// <summary>An enemy prefab as placed in a level: kinematic body, trigger box with its HitObject, Enemy.</summary>
	static Enemy Goblin(string name, float x, Action<Enemy> fill = null) {
		GameObject go = LevelScene.Inactive(name, LevelScene.Root.transform);
		go.transform.position = new Vector3(x, LevelScene.GroundTop + 1.2f, 0f);
		go.layer = (int)Constants.Layers.Enemy;
		LevelScene.BodyOn(go, true);
		LevelScene.BoxOn(go, Vector3.one, true, go.layer);
		go.AddComponent<HitObject>().hitType = HitRecord.HitType.Enemy;
		go.AddComponent<MeshRenderer>();
		Enemy enemy = go.AddComponent<Enemy>();
		enemy.sleepUntilCloseDistance = 4f;
		enemy.verticalAlignmentTolerance = 2f;
		enemy.attackTrailEffect = LevelScene.Inactive("Trail", go.transform).AddComponent<TrailRenderer>();
		enemy.deathEffect = LevelScene.Prefab("Poof");
		if (fill != null) fill(enemy);
		return enemy;
	}

	/// <summary>
	/// Counts spawned copies of a prefab by the "(Clone)" suffix that instantiation gives them, so
	/// a single death effect counts as 1.
	/// </summary>
	static int Copies(string name) {
		return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
	}

	[Fact]
	public void AnEnemyWakesNearTheKnightDiesToTheSwordAndKillsAKnightThatDoesNotStrike() {
		Enemy first = null, second = null;
		Assert.True(LevelScene.Load(() => {
			first = Goblin("Goblin", 12f);
			second = Goblin("Brute", 30f, e => e.shakeOnHitMagnitude = 0.5f);
		}));
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		int killed = inventory.GetCount(InventoryManager.Count.EnemiesKilled);
		TrailRenderer trail = first.attackTrailEffect;
		// While the knight is still far, the trail stays off; it turns on once the knight is
		// within the goblin's sleep distance.
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 6f, 300));
		Assert.False(trail.enabled);
		Assert.True(EngineHost.RunUntil(() => trail.enabled, 60));
		Assert.InRange(first.transform.position.x - LevelScene.Player.transform.position.x, 3f, 4f);

		// One press kills the first goblin: it deactivates, the kill counter rises by exactly one,
		// a single Poof appears and the knight is not dead.
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => !first.gameObject.activeSelf, 30));
		Assert.Equal(killed + 1, inventory.GetCount(InventoryManager.Count.EnemiesKilled));
		Assert.Equal(1, Copies("Poof"));
		Assert.NotEqual(KnightMotion.MovementStyle.Death, LevelScene.Knight.Style);

		// The second one is not struck: the knight dies, the enemy stays and shakes the camera.
		Assert.True(EngineHost.RunUntil(() => LevelScene.Knight.Style == KnightMotion.MovementStyle.Death, 200));
		Assert.True(second.gameObject.activeSelf);
		Assert.Equal(killed + 1, inventory.GetCount(InventoryManager.Count.EnemiesKilled));
		Assert.Empty(EngineHost.Errors);
	}

	static GameObject Hazard(string name, Vector3 position, Vector3 size, HitRecord.HitType type, bool kinematic = true) {
		GameObject go = LevelScene.Inactive(name, LevelScene.Root.transform);
		go.transform.position = position;
		LevelScene.BodyOn(go, kinematic, false);
		LevelScene.BoxOn(go, size, true);
		go.AddComponent<HitObject>().hitType = type;
		return go;
	}

	[Fact]
	public void TheShieldBreaksAFallingRockTheSwordCutsAShotAndADiveBomberKillsTheKnight() {
		GameObject rock = null, loaded = null, bomber = null;
		Assert.True(LevelScene.Load(() => {
			// The rock's renderer is still off when the knight passes x 11, with its 2.5 trigger
			// distance not yet reached. Holding Vertical at 1 until the rock is gone must stop it
			// before it falls below 1.5 and keep the knight alive.
			rock = Hazard("Rock", new Vector3(16f, 3f, 0f), Vector3.one, HitRecord.HitType.ShieldBlockable);
			FallingRockControl fall = rock.AddComponent<FallingRockControl>();
			fall.horizontalTriggerDistance = 2.5f;
			fall.rockRenderer = rock.AddComponent<MeshRenderer>();
			fall.shakeMagnitude = 0.3f;

			// The shot prefab moves at -6 on x. The shooter sits at x 32 behind a trigger box at x
			// 22 that toggles it, and it hides its loaded shot 0.1 s after firing.
			GameObject shot = LevelScene.Prefab("Shot", typeof(HitObject), typeof(ProjectileControl));
			LevelScene.BodyOn(shot, false, false).velocity = new Vector3(-6f, 0f, 0f);
			LevelScene.BoxOn(shot, Vector3.one * 0.5f, true);
			shot.GetComponent<HitObject>().hitType = HitRecord.HitType.ShieldBlockableArrow;
			ProjectileShooter shooter = LevelScene.Inactive("Shooter", LevelScene.Root.transform).AddComponent<ProjectileShooter>();
			shooter.transform.position = new Vector3(32f, 1f, 0f);
			shooter.projectile = shot;
			shooter.objectToHide = loaded = LevelScene.Inactive("Loaded shot", shooter.transform);
			shooter.timeBeforeHidingObject = 0.1f;
			GameObject toggle = LevelScene.Box("Shooter trigger", new Vector3(22f, 1f, 0f), new Vector3(1f, 4f, 1f), Constants.Layers.TriggerTouch, true, null);
			CollisionToggle fire = toggle.AddComponent<CollisionToggle>();
			fire.targets = new[] { shooter.gameObject };
			fire.action = CollisionToggle.ToggleType.toggle;

			// The bomber dives at (5, -12) once within 1.5. Nothing in this test blocks it, so the
			// knight must die and the bomber must end below 2.5.
			bomber = Hazard("Bomber", new Vector3(45f, 3f, 0f), Vector3.one, HitRecord.HitType.Default);
			DiveBomber dive = bomber.AddComponent<DiveBomber>();
			dive.attackDistance = 1.5f;
			dive.diveSpeed = new Vector3(5f, -12f, 0f);
		}));
		KnightMotion knight = LevelScene.Knight;
		Transform player = LevelScene.Player.transform;

		Assert.True(EngineHost.RunUntil(() => player.position.x > 11f, 300));
		Assert.False(rock.GetComponent<Renderer>().enabled);
		Input.SetAxis("Vertical", 1f);
		Assert.True(EngineHost.RunUntil(() => !rock.activeSelf, 90));
		Input.SetAxis("Vertical", 0f);
		Assert.InRange(rock.transform.position.y, 1.5f, 2.9f);
		Assert.NotEqual(KnightMotion.MovementStyle.Death, knight.Style);

		// Finds the first live projectile, or null once none is left.
		Func<Transform> flying = () => UnityEngine.Object.FindObjectsOfType<ProjectileControl>().Select(p => p.transform).FirstOrDefault();
		Assert.True(EngineHost.RunUntil(() => flying() != null, 200));
		// The attack is pressed only once the shot is within 2.5 of the knight; by then the loaded
		// shot must be hidden.
		Assert.True(EngineHost.RunUntil(() => flying().position.x - player.position.x < 2.5f, 60));
		Assert.False(loaded.activeSelf);
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => flying() == null, 20));
		// After the cut shot, the knight's life is still 1 to two decimal places.
		Assert.Equal(1f, LevelScene.Inventory.LifeLeft, 2);
		Assert.NotEqual(KnightMotion.MovementStyle.Death, knight.Style);

		Assert.True(EngineHost.RunUntil(() => knight.Style == KnightMotion.MovementStyle.Death, 200));
		Assert.True(bomber.transform.position.y < 2.5f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheBossLosesHitPointsToTheSwordShowsThemAndLeavesTheLevelEnd() {
		TrackBoss boss = null;
		Assert.True(LevelScene.Load(() => {
			GameObject go = LevelScene.Inactive("Boss", LevelScene.Root.transform);
			// The boss stands 1.2 ahead of the knight's start, the offset checked after one
			// second. One prefab serves as its rock, projectile, spike hazard and only listed
			// enemy.
			go.transform.position = new Vector3(1.2f, 1f, 0f);
			LevelScene.BodyOn(go, true);
			LevelScene.BoxOn(go, new Vector3(1f, 2f, 1f), true);
			boss = go.AddComponent<TrackBoss>();
			boss.hitPoints = 3;
			boss.animator = go.AddComponent<Animation>();
			boss.spawnPoint = boss.spawnPoint2 = go;
			boss.rock = boss.projectile = boss.spikeHazard = LevelScene.Prefab("Boss shot");
			boss.enemies = new[] { boss.rock };
			boss.levelEnd = LevelScene.Prefab("Level end");
			boss.deathEffect = LevelScene.Prefab("Boss poof");
		}));
		// The HUD label and bar are given only after load, before the level starts running.
		HUDManager hud = Singleton<HUDManager>.Instance;
		hud.bossHealthLabel = new GameObject("Boss health").AddComponent<UILabel>();
		hud.bossHealthBar = hud.bossHealthLabel.gameObject.AddComponent<UISprite>();
		Assert.True(LevelScene.RunUntilRunning());
		EngineHost.RunSeconds(1f);
		Assert.Equal(1.2f, boss.transform.position.x - LevelScene.Player.transform.position.x, 2);
		// Each press, with 0.6 s to land, lowers both displays. After hit 1 they read "2" and
		// 0.667; after hit 3 they read "0" and 0.
		for (int hits = 1; hits <= 3; hits++) {
			LevelScene.Press("Attack");
			EngineHost.RunSeconds(0.6f);
			Assert.Equal((3 - hits).ToString(), hud.bossHealthLabel.text);
			Assert.Equal((3 - hits) / 3f, hud.bossHealthBar.fillAmount, 3);
		}
		Assert.False(boss.gameObject.activeSelf);
		Transform end = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Level end(Clone)");
		// The level end appears 5 units past the boss at height 1.75, and a single Boss poof is
		// spawned.
		Assert.Equal(new Vector3(boss.transform.position.x + 5f, 1.75f, 0f), end.position);
		Assert.Equal(1, Copies("Boss poof"));
		Assert.NotEqual(KnightMotion.MovementStyle.Death, LevelScene.Knight.Style);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheSwordBreaksARollingBarrelABatSettlesAboveTheGroundAnArrowShowsLate() {
		GameObject barrel = null, far = null;
		FireBatControl bat = null;
		FlyingArrow arrow = null;
		TweenPosition blade = null;
		Assert.True(LevelScene.Load(() => {
			barrel = Hazard("Barrel", new Vector3(20f, 1.2f, 0f), Vector3.one, HitRecord.HitType.Default);
			// Turned -90 about y, the barrel must move toward smaller x, below 19.5, while the
			// knight approaches.
			barrel.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
			MovingBarrel roll = barrel.AddComponent<MovingBarrel>();
			roll.barrelArt = LevelScene.Inactive("Art", barrel.transform).transform;
			roll.movementSpeed = 0.1f;
			// It wakes when the knight is within 10 horizontally and 2 vertically.
			roll.horizontalTriggerDistance = 10f;
			roll.verticalTriggerDistance = 2f;
			// The far barrel never wakes by distance: the knight entering its trigger starts it.
			far = Hazard("Far barrel", new Vector3(45f, 1.2f, 0f), Vector3.one, HitRecord.HitType.Default);
			far.transform.rotation = barrel.transform.rotation;
			MovingBarrel farRoll = far.AddComponent<MovingBarrel>();
			farRoll.barrelArt = LevelScene.Inactive("Art", far.transform).transform;
			farRoll.movementSpeed = 0.1f;
			// The trigger at x 30 lists the far barrel. It must still sit at 45 after the knight
			// passes 29, then move below 44.5 within 30 frames.
			LevelScene.Trigger("Barrel trigger", 30f).AddComponent<MovingBarrelTrigger>().barrel = new[] { farRoll };
			bat = Hazard("Bat", new Vector3(40f, 9f, 0f), Vector3.one, HitRecord.HitType.Default).AddComponent<FireBatControl>();
			bat.anim = bat.gameObject.AddComponent<Animation>();
			// The bat is placed at 9 but must already sit between 3 and 5, around its correct
			// height of 4, when the load returns.
			bat.correctHeight = 4f;
			bat.orbitRadius = 1f;
			arrow = LevelScene.Inactive("Arrow", LevelScene.Root.transform).AddComponent<FlyingArrow>();
			arrow.anim = arrow.gameObject.AddComponent<Animation>();
			arrow.renderMesh = arrow.gameObject.AddComponent<MeshRenderer>();
			// The arrow's mesh is off at load and must turn on within 60 frames.
			arrow.timeBeforeShowingObject = 1f;
			GuillotineHazard cut = LevelScene.Inactive("Guillotine", LevelScene.Root.transform).AddComponent<GuillotineHazard>();
			// The guillotine's blade tween must end at the high position, so blade.to.y reads 3.
			cut.highYPos = 3f;
			blade = LevelScene.Inactive("Blade", cut.transform).AddComponent<TweenPosition>();
		}));
		Assert.Equal(3f, blade.to.y);
		Assert.InRange(bat.transform.position.y, 3f, 5f);
		Assert.False(arrow.renderMesh.enabled);
		Assert.True(EngineHost.RunUntil(() => arrow.renderMesh.enabled, 60));
		Transform player = LevelScene.Player.transform;
		Assert.True(EngineHost.RunUntil(() => barrel.transform.position.x < 19.5f, 100));
		Assert.True(EngineHost.RunUntil(() => barrel.transform.position.x - player.position.x < 2.5f, 100));
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => !barrel.activeSelf, 20));
		Assert.NotEqual(KnightMotion.MovementStyle.Death, LevelScene.Knight.Style);
		Assert.True(EngineHost.RunUntil(() => player.position.x > 29f, 300));
		Assert.Equal(45f, far.transform.position.x);
		Assert.True(EngineHost.RunUntil(() => far.transform.position.x < 44.5f, 30));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnEnemyWithNoSleepDistanceStaysAwakeAndNeverSnoresAtTheKnight() {
		// With a sleep distance of 0, the snore clip must never start within 60 frames.
		Assert.True(LevelScene.Load(() => Goblin("Guard", 12f, e => {
			e.sleepUntilCloseDistance = 0f;
			e.idleSoundSet = new AudioSet { clips = new[] { new AudioClip { name = "Snore" } } };
		})));
		Assert.False(EngineHost.RunUntil(() => LevelScene.PlayingClips().Contains("Snore"), 60));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnEnemyKnockedAwayByItsDeathComesBackInPlaceAtTheCheckpoint() {
		Enemy enemy = null;
		Assert.True(LevelScene.Load(() => enemy = Goblin("Goblin", 12f, e => {
			// Death plays a 0.5 s clip and pushes the body by (2, 5). Restoring the checkpoint
			// taken before the run must return it to exactly its placed spot, (12, GroundTop +
			// 1.2, 0).
			e.animator = e.gameObject.AddComponent<Animation>();
			e.deathAnimation = new AnimationClip { name = "death", length = 0.5f };
			e.deathImpulse = new Vector3(2f, 5f, 0f);
		})));
		Singleton<CheckpointRegistry>.Instance.SetCheckpoint();
		Assert.True(EngineHost.RunUntil(() => enemy.transform.position.x - LevelScene.Player.transform.position.x < 2.5f, 300));
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => !enemy.gameObject.activeSelf, 60));
		Singleton<CheckpointRegistry>.Instance.RestoreCheckpoint();
		EngineHost.RunFrames(30);
		Assert.Equal(new Vector3(12f, LevelScene.GroundTop + 1.2f, 0f), enemy.transform.position);
		Assert.Empty(EngineHost.Errors);
	}
}
