using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests {
	const string Level = "Get Yourself Learned Part 1";

	static void OpenLevel() {
		Host.Boot();
		EngineHost.RegisterScene(Level, () => { });
		EngineHost.LoadFirstScene(Level);
		EngineHost.RunFrame();
	}

	[Fact]
	public void Explore() {
		OpenLevel();
		ResultsScreen prefab = LevelScene.ResultsPrefab();
		Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(Level, ObjectivesManager.ObjectiveType.CompleteLevel);
		LevelEnd.ResultsInfo results = new LevelEnd.ResultsInfo { levelName = Level, objectiveType = ObjectivesManager.ObjectiveType.CompleteLevel, secretFound = true, earnedGrade = InventoryManager.LevelGrade.S, completedObjectiveThisRun = true };
		results.payouts[LevelEnd.ResultsInfo.PayoutType.CollectedCoins] = 12;
		results.payouts[LevelEnd.ResultsInfo.PayoutType.SRank] = 150;
		results.payouts[LevelEnd.ResultsInfo.PayoutType.NoCheckpoints] = 50;
		Time.timeScale = 0;
		Singleton<UIManager>.Instance.ShowResults(results);
		ResultsScreen screen = Object.FindObjectsOfType<ResultsScreen>().First(s => s.gameObject != prefab.gameObject);
		EngineHost.RunSeconds(20);
		System.Console.Error.WriteLine(string.Join("\n", EngineHost.Errors));
		foreach (var bar in screen.bonusBars) System.Console.Error.WriteLine(bar.gameObject.activeSelf + " " + bar.descriptionLabel.text + " " + bar.priceLabel.text);
		System.Console.Error.WriteLine(screen.levelGradeIcon.spriteName + " " + screen.hatFound.activeSelf + " " + screen.completedObjectiveCheck.activeSelf + " " + screen.confettiAnchor.transform.childCount + " " + screen.titleLabel.text+ " " + screen.objectiveIcon.spriteName);
		screen.GetComponentsInChildren<UIDialogBoxButton>()[0].OnClick();
		EngineHost.RunSeconds(5);
		System.Console.Error.WriteLine(Application.loadedLevelName + " " + Singleton<GameProgression>.Instance.PendingLevel);
		System.Console.Error.WriteLine(string.Join("\n", EngineHost.Errors));
	}
}
