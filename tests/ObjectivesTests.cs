using UnityEngine;
using Xunit;
using Type = ObjectivesManager.ObjectiveType;

public class ObjectivesTests {
	const string Level1 = "Get Yourself Learned Part 1";

	[Fact]
	public void CompletingALevelSavesItsObjectivesAndTheTotalShows() {
		Host.Boot();
		PlatformAchievements.Reset();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.SetLevelObjectiveComplete("EasySpeed", Type.CompleteLevel);
		ShowTotalObjectivesCompleted total = new GameObject("Total").AddComponent<ShowTotalObjectivesCompleted>();
		total.label = new GameObject("Label").AddComponent<UILabel>();
		EngineHost.RunFrames(2);
		Assert.Equal("1/23", total.label.text);

		// GotSecret is saved too, though the level does not list it as an objective.
		Singleton<GameProgression>.Instance.CompleteLevel(Level1, new[] { Type.CompleteLevel, Type.Coins, Type.GotSecret });
		EngineHost.RunFrame();
		Assert.Equal("3/23", total.label.text);
		ObjectivesManager objectives = Singleton<ObjectivesManager>.Instance;
		Assert.True(objectives.IsObjectiveCompleted(Level1, Type.GotSecret));
		Assert.Equal(2, objectives.GetNumberObjectivesCompleteForLevel(Level1));
		Assert.False(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_LEVEL));

		// The last objective of the level unlocks its achievement; a level's award item is given.
		Singleton<GameProgression>.Instance.CompleteLevel(Level1, new[] { Type.RedCoins });
		Assert.True(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_LEVEL));
		Assert.False(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_GAME));
		Assert.False(inventory.GetOwned("body_knightmare"));
		Singleton<GameProgression>.Instance.CompleteLevel("KnightmareTraining", new[] { Type.CompleteLevel });
		Assert.True(inventory.GetOwned("body_knightmare"));
		Assert.Equal(5, objectives.ObjectivesComplete);
		Assert.Empty(EngineHost.Errors);
	}
}
