using UnityEngine;

/// <summary>
/// A stop that a NodeController walks to. pathNodes are the optional points passed on the way into
/// this node; linkedNodes are the other nodes whose paths may be taken from here.
/// </summary>
public class TransformNode : SelriRixBehavior {
	public Transform[] pathNodes;
	public TransformNode[] linkedNodes;

	private bool selected;

	public bool Selected {
		get { return selected; }
	}

	public void Select() {
		selected = true;
	}

	public void Deselect() {
		selected = false;
	}

	/// <summary>
	/// The points on the way into target, when target is this node or one linked to it. direction 1
	/// gives them in walking order, -1 reversed. Returns false when target is not reachable.
	/// </summary>
	public bool TryGetSplineNodes(TransformNode target, out Transform[] nodes, int direction) {
		nodes = null;
		bool found = target == this;
		if (!found && linkedNodes != null) {
			for (int i = 0; i < linkedNodes.Length; i++) {
				if (linkedNodes[i] == target) {
					found = true;
					break;
				}
			}
		}
		if (!found) {
			return false;
		}
		Transform[] path = target.pathNodes != null ? target.pathNodes : new Transform[0];
		nodes = new Transform[path.Length];
		for (int i = 0; i < path.Length; i++) {
			nodes[i] = direction < 0 ? path[path.Length - 1 - i] : path[i];
		}
		return true;
	}
}
