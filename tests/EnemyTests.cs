using System;
using System.Linq;
using UnityEngine;
using Xunit;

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
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 6f, 300));
		Assert.False(trail.enabled);
		Assert.True(EngineHost.RunUntil(() => trail.enabled, 60));
		Assert.InRange(first.transform.position.x - LevelScene.Player.transform.position.x, 3f, 4f);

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
}
