using System.Linq;
using UnityEngine;
using Xunit;

public class MovingPartsTests {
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
		TransformNode d = Node("D", new Vector3(8, -4, 0));
		TransformNode c = Node("C", new Vector3(8, 0, 0), new[] { LevelScene.Point("P", new Vector3(6, 2, 0)) });
		TransformNode b = Node("B", new Vector3(4, 0, 0), null, new[] { c });
		NodeController walker = LevelScene.Placed<NodeController>("Walker", Vector3.zero, w => {
			w.m_defaultNode = b;
			w.m_movementSpeed = 4f;
		});
		EngineHost.RunFrames(5);
		Assert.True(b.Selected);
		Assert.InRange(walker.transform.position.x, 0.3f, 3.9f);
		// Asked for while moving: queued, and taken from B once B is reached.
		walker.SelectNode(c);
		walker.SelectNode(d);
		walker.SelectNode(c);
		float highest = 0f;
		EngineHost.RunUntil(() => {
			highest = Mathf.Max(highest, walker.transform.position.y);
			return (walker.transform.position - c.transform.position).magnitude < 0.01f;
		}, 200);
		Assert.Equal(c.transform.position, walker.transform.position);
		Assert.InRange(highest, 1.9f, 2.5f);
		Assert.True(c.Selected);
		Assert.False(b.Selected);

		// D is not linked to C: the walker stays at C.
		walker.SelectNode(b);
		EngineHost.RunFrames(3);
		walker.SelectNode(d);
		EngineHost.RunFrames(90);
		Assert.Equal(b.transform.position, walker.transform.position);
		Assert.Contains("The node 'B' is not linked to node 'D'", log.ToString());
		Assert.True(b.Selected);
		Assert.False(d.Selected);
		Assert.Empty(EngineHost.Errors);
	}
}
