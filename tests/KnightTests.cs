using UnityEngine;
using Xunit;

public class KnightTests {
	[Fact]
	public void TheKnightRunsOnByItself() {
		Assert.True(LevelScene.Load());
		Assert.True(LevelScene.RunUntilRunning());
		float x = LevelScene.Player.transform.position.x;
		EngineHost.RunSeconds(1f);
		Assert.InRange(LevelScene.Player.transform.position.x - x, 4f, 8f);
		Assert.Empty(EngineHost.Errors);
	}
}
