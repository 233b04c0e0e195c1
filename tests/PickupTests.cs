/*
 * Runs one knight through a built level and checks that each way of giving coins raises the
 * objective total by one per coin. The coins come from a trigger coin, a solid coin, a pinata
 * broken by the sword, a coin pulled by a magnet, and a coin sent after the knight by a seeker.
 * Everything is built inside the LevelScene.Load callback and placed along x at 6, 10, 16 and 24.
 * The test then steps the engine and waits for TrackObjectives.Total to reach each count in turn,
 * so every stage depends on the totals before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PickupTests {
	/// <summary>A pickup as a level or prefab holds it: a body, a trigger box and its HitObject of the coin kind.</summary>
	static T Coin<T>(GameObject go, Vector3 position, bool gravity) where T : HitObject {
		go.transform.position = position;
		LevelScene.BodyOn(go, false, gravity);
		LevelScene.BoxOn(go, Vector3.one * 0.6f, true);
		T coin = go.AddComponent<T>();
		coin.hitType = HitRecord.HitType.Coin;
		return coin;
	}

	/// <summary>
	/// Each glow starts at range 4. After each pickup the test expects a range between 1.7 and 2.3
	/// half a second later, so the glow has dropped to roughly half.
	/// </summary>
	static Light Glow() {
		Light light = LevelScene.Prefab("Glow", typeof(Light)).GetComponent<Light>();
		light.range = 4f;
		return light;
	}

	[Fact]
	public void TheKnightCollectsCoinsFromTheLevelAPinataAndAMagnetAndTheGlowFades() {
		Collectible touched = null, solid = null;
		GameObject pinata = null, pulled = null, fountain = null, magnet = null, seeker = null;
		ObjectPool pool = null;
		Assert.True(LevelScene.Load(() => {
			Transform root = LevelScene.Root.transform;
			touched = Coin<Collectible>(LevelScene.Inactive("Coin", root), new Vector3(6f, 1f, 0f), false);
			// The trigger coin and the solid coin share this one glow prefab.
			touched.light = Glow();
			// A solid coin: the knight runs into it.
			solid = Coin<Collectible>(LevelScene.Inactive("Solid coin", root), new Vector3(10f, 1f, 0f), false);
			// With a kinematic body and a non-trigger box the knight collides with this coin
			// instead of passing through it, and it still counts as the second pickup.
			solid.GetComponent<Rigidbody>().isKinematic = true;
			solid.collider.isTrigger = false;
			solid.light = touched.light;

			GameObject coin = LevelScene.Prefab("Pinata coin");
			// Coin is called here only to give the pinata's coin prefab a box and a body with
			// gravity on; the returned component is not kept.
			Coin<GravityCollectible>(coin, Vector3.zero, true);
			// The pool has no parent, so it sits outside the level root. The test expects it to
			// hold four children both before and after the pinata breaks.
			pool = LevelScene.Inactive("Pool", null).AddComponent<ObjectPool>();
			pinata = LevelScene.Inactive("Pinata", root);
			pinata.transform.position = new Vector3(16f, 1.5f, 0f);
			LevelScene.BodyOn(pinata, true);
			LevelScene.BoxOn(pinata, Vector3.one, true);
			pinata.AddComponent<HitObject>().hitType = HitRecord.HitType.Enemy;
			CoinPinata give = pinata.AddComponent<CoinPinata>();
			give.coin = coin;
			// The test waits only for the total to go from 2 to 5, so three coins, the minimum
			// here, are enough for it to pass.
			give.minNumber = 3;
			give.maxNumber = 4;

			// The magnet the knight puts on pulls a coin it would run under.
			magnet = LevelScene.Inactive("Magnet", LevelScene.Player.transform);
			// Kept inactive until the test turns the magnet on after the pinata stage, so it
			// cannot pull coins any earlier.
			LevelScene.StayInactive(magnet);
			// The box is 8 tall and parented to the player, so it reaches the coin at height 3.6.
			// The test then checks that the coin is taken while the player's x is still below 24.
			LevelScene.BoxOn(magnet, new Vector3(4f, 8f, 1f), true, (int)Constants.Layers.TriggerTouch);
			Magnet pull = magnet.AddComponent<Magnet>();
			pull.magnetPoint = magnet.transform;
			pull.magnetParent = magnet;
			pulled = Coin<GravityCollectible>(LevelScene.Inactive("High coin", root), new Vector3(24f, 3.6f, 0f), false).gameObject;
			MagnetManager manager = pulled.AddComponent<MagnetManager>();
			manager.attractSpeed = 20f;
			manager.smoothMultiplier = 4f;

			// Placed at height 20, well away from the run, so it stays put until SeekToTarget is
			// sent to it.
			seeker = Coin<GravityCollectible>(LevelScene.Inactive("Seeking coin", root), new Vector3(0f, 20f, 0f), false).gameObject;
			seeker.AddComponent<TargetSeeker>().seekTime = 0.5f;
			fountain = LevelScene.Inactive("Fountain", null);
			fountain.transform.position = new Vector3(0f, 50f, 0f);
			CoinFountain spout = fountain.AddComponent<CoinFountain>();
			spout.coin = LevelScene.Prefab("Fountain coin", typeof(Rigidbody), typeof(DieAfterTime));
			// With equal minimum and maximum the spout interval is fixed at 0.4 seconds; at the
			// end the test allows one to three spouted coins still alive.
			spout.minTime = spout.maxTime = 0.4f;
		}));
		TrackObjectives objectives = LevelScene.Player.GetComponent<TrackObjectives>();
		Transform player = LevelScene.Player.transform;

		Assert.True(EngineHost.RunUntil(() => objectives.Total == 1, 200));
		Assert.False(touched.gameObject.activeSelf);
		// The last Light found is taken to be the glow this pickup spawned.
		Light glow = Object.FindObjectsOfType<Light>().Last();
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(glow.range, 1.7f, 2.3f);

		Assert.True(EngineHost.RunUntil(() => objectives.Total == 2, 100));
		Assert.False(solid.gameObject.activeSelf);
		glow = Object.FindObjectsOfType<Light>().Last();
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(glow.range, 1.7f, 2.3f);

		// The pinata gives its coins from the pool when the sword breaks it.
		Assert.Equal(4, pool.transform.childCount);
		// Attack is pressed only once the player is within 2 units of the pinata, so the sword can
		// reach it.
		Assert.True(EngineHost.RunUntil(() => pinata.transform.position.x - player.position.x < 2f, 100));
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => !pinata.activeSelf, 20));
		Assert.True(EngineHost.RunUntil(() => objectives.Total == 5, 30));
		Assert.Equal(4, pool.transform.childCount);

		magnet.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => objectives.Total == 6, 100));
		Assert.False(pulled.activeSelf);
		Assert.True(player.position.x < 24f);

		// SendMessage calls SeekToTarget by name, aiming the coin at the player with the Coins
		// target type. It has 20 frames to arrive, with a seek time of 0.5.
		seeker.SendMessage("SeekToTarget", new TargetSeeker.SeekTarget { target = player, targetType = TargetSeeker.TargetType.Coins });
		Assert.True(EngineHost.RunUntil(() => objectives.Total == 7, 20));
		int spouted = Object.FindObjectsOfType<DieAfterTime>().Length;
		Assert.InRange(spouted, 1, 3);
		Assert.Empty(EngineHost.Errors);
	}
}
