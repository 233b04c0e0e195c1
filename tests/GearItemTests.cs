/*
 * Buys the broadsword in the armory before the level loads, then checks what its components do
 * once it is worn: enemies frozen nearby, wind-down held by an attack, time slowed. It also checks
 * that all of this stops when the item is taken off. Each level replaces the knight's attach
 * points and item objects, so the worn broadsword carries only the components under test.
 */
using UnityEngine;
using Xunit;

public class GearItemTests {
	/// <summary>The player buys the broadsword in the armory, which equips it.</summary>
	static void BuyTheBroadsword() {
		// Adds 400 notes first so the purchase has money to go through.
		Singleton<InventoryManager>.Instance.AddNotes(400);
		StoreScenes.Armory a = StoreScenes.OpenArmory();
		StoreScenes.Click(a.tabs[ItemDatabase.AttachPoint.Weapon]);
		a.Select("weapon_broadsword");
		StoreScenes.Click(a.buy);
	}

	[Fact]
	public void GearBoughtInTheArmoryIsWornInTheNextLevelActsThereAndShutsDownWhenTakenOff() {
		GameObject hand = null, enemy = null;
		Assert.True(LevelScene.Load(() => {
			// The knight's hand, and the broadsword's object as its prefab holds it
			hand = LevelScene.Inactive("Hand", LevelScene.Player.transform);
			// The array of five attach points fills only the Weapon slot, so the bought broadsword
			// is attached under the hand.
			LevelScene.Inventory.attachPoints = new Transform[5];
			LevelScene.Inventory.attachPoints[(int)ItemDatabase.AttachPoint.Weapon] = hand.transform;
			GameObject sword = LevelScene.Prefab("weapon_broadsword", typeof(ItemFreezeEnemies), typeof(ItemStopWindDown), typeof(ItemTimeScale));
			LevelScene.Inventory.itemObjects = new[] { sword };
			ItemFreezeEnemies freeze = sword.GetComponent<ItemFreezeEnemies>();
			freeze.distance = 5f;
			freeze.layer = Constants.Layers.Enemy;
			freeze.equipFX = Host.Child(sword, "Frost");
			ItemStopWindDown hold = sword.GetComponent<ItemStopWindDown>();
			hold.requireAttack = true;
			hold.attack = KnightMotion.AttackType.Sword;
			sword.GetComponent<ItemTimeScale>().timeScale = 0.5f;

			enemy = LevelScene.Inactive("Goblin", LevelScene.Root.transform);
			enemy.transform.position = new Vector3(15f, 1.2f, 0f);
			LevelScene.BodyOn(enemy, true);
			Collider solid = LevelScene.BoxOn(enemy, Vector3.one, false, (int)Constants.Layers.Enemy);
			enemy.AddComponent<MeshRenderer>();
			Enemy goblin = enemy.AddComponent<Enemy>();
			goblin.deactivateComponentsOnDeath = new[] { solid };
			goblin.frozenRockSpawner = LevelScene.Prefab("Frozen rock", typeof(FrozenEnemyControl));
			goblin.frozenRockSpawner.GetComponent<FrozenEnemyControl>().triggerDistance = 1.5f;
		}, beforeLevel: BuyTheBroadsword));
		LevelScene.FlowObject.tag = "GameFlowController";
		KnightInventory inventory = LevelScene.Inventory;
		GameObject gear = hand.GetComponentInChildren<ItemTimeScale>().gameObject;
		Transform player = LevelScene.Player.transform;
		EngineHost.RunFrames(2);
		// The 0.5 time scale is in force within two frames.
		Assert.Equal(0.5f, Time.timeScale);

		// Freezing disables the Enemy component when the knight is 4 to 5.5 away, near the 5
		// freeze distance. It also swaps the renderer's shader and turns the solid collider off
		// while the object stays active. The frozen goblin then goes away once the knight is
		// within 1.6.
		Assert.True(EngineHost.RunUntil(() => !enemy.GetComponent<Enemy>().enabled, 300));
		Assert.InRange(enemy.transform.position.x - player.position.x, 4f, 5.5f);
		Assert.Equal("SelriRix/Stone", enemy.GetComponent<Renderer>().material.shader.name);
		Assert.False(enemy.collider.enabled);
		Assert.True(enemy.activeSelf);
		Assert.True(EngineHost.RunUntil(() => !enemy.activeSelf, 300));
		Assert.InRange(enemy.transform.position.x - player.position.x, 0f, 1.6f);
		Assert.NotEqual(KnightMotion.MovementStyle.Death, LevelScene.Knight.Style);

		// With requireAttack set, wind-down runs until a sword attack. It turns off within 10
		// frames of the press and is back within a second.
		Assert.True(inventory.WindDownEnabled);
		LevelScene.Press("Attack");
		Assert.True(EngineHost.RunUntil(() => !inventory.WindDownEnabled, 10));
		EngineHost.RunSeconds(1f);
		Assert.True(inventory.WindDownEnabled);

		// Taken off, the gear is told to shut down and is gone
		inventory.Unequip("weapon_broadsword");
		EngineHost.RunFrames(2);
		// Unequipping restores a time scale of 1 and destroys the worn copy, which Unity's
		// equality check reports as gear == null.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(gear == null);
		LevelScene.Press("Attack");
		EngineHost.RunFrames(5);
		// The knight still attacks with a plain sword strike, and wind-down stays on.
		Assert.Equal(KnightMotion.AttackType.Sword, LevelScene.Knight.Attack);
		Assert.True(inventory.WindDownEnabled);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GearThatHoldsTheWindLetsItRunDownAgainWhenTakenOff() {
		Assert.True(LevelScene.Load(() => {
			LevelScene.Inventory.attachPoints = new Transform[5];
			LevelScene.Inventory.attachPoints[(int)ItemDatabase.AttachPoint.Weapon] = LevelScene.Player.transform;
			LevelScene.Inventory.itemObjects = new[] { LevelScene.Prefab("weapon_broadsword", typeof(ItemStopWindDown)) };
		}, beforeLevel: BuyTheBroadsword));
		KnightInventory inventory = LevelScene.Inventory;
		EngineHost.RunFrames(2);
		// Worn alone, ItemStopWindDown keeps life from dropping over a second. Once unequipped,
		// wind-down is on again and life falls below the earlier value.
		float left = inventory.LifeLeft;
		EngineHost.RunSeconds(1f);
		Assert.Equal(left, inventory.LifeLeft);

		inventory.Unequip("weapon_broadsword");
		EngineHost.RunSeconds(1f);
		Assert.True(inventory.WindDownEnabled);
		Assert.True(inventory.LifeLeft < left);
		Assert.Empty(EngineHost.Errors);
	}
}
