using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path through timed points. Positions between points follow a cubic Hermite curve whose
/// tangents are taken from the neighbouring points (Catmull-Rom); rotations are slerped. Sample
/// moves a transform along it as time passes.
/// </summary>
public class Spline {
	public enum RotationMode {
		NoRotation,				// leave the rotation alone
		InterpolateToTarget,	// blend from one point's rotation to the next
		LookAtTarget			// face the direction of travel
	}

	public enum WrapMode {
		Once					// stop at the last point
	}

	[System.Flags]
	public enum NodeOptions {
		None = 0,
		InheritRotation = 1		// use the previous point's rotation instead of this one's
	}

	private class Node {
		public Vector3 point;
		public Quaternion rotation;
		public float time;
		public Vector2 range;
		public NodeOptions options;
	}

	private List<Node> nodes = new List<Node>();
	private float currentTime;
	private bool running;
	private RotationMode rotationMode;
	private WrapMode wrapMode;
	private Vector3 lastPosition;

	public void Reset() {
		nodes.Clear();
		currentTime = 0f;
		running = false;
	}

	/// <summary>
	/// Adds a point reached at the given time. The segment that starts here maps its curve
	/// parameter into range: (0, 1) runs the whole segment evenly.
	/// </summary>
	public void AddPoint(Vector3 position, Quaternion rotation, float time, Vector2 range, NodeOptions options) {
		Node node = new Node();
		node.point = position;
		node.rotation = rotation;
		node.time = time;
		node.range = range;
		node.options = options;
		nodes.Add(node);
	}

	public void StartInterpolation(RotationMode rotation, WrapMode wrap) {
		rotationMode = rotation;
		wrapMode = wrap;
		for (int i = 1; i < nodes.Count; i++) {
			if ((nodes[i].options & NodeOptions.InheritRotation) != 0) {
				nodes[i].rotation = nodes[i - 1].rotation;
			}
		}
		currentTime = 0f;
		running = nodes.Count > 0;
		if (running) {
			lastPosition = nodes[0].point;
		}
	}

	public Vector3 GetHermiteAtTime(float time) {
		if (nodes.Count == 0) {
			return Vector3.zero;
		}
		float u;
		int i = FindSegment(time, out u);
		if (i < 0) {
			return nodes[0].point;
		}
		if (i >= nodes.Count - 1) {
			return nodes[nodes.Count - 1].point;
		}
		Vector3 p0 = nodes[Mathf.Max(i - 1, 0)].point;
		Vector3 p1 = nodes[i].point;
		Vector3 p2 = nodes[i + 1].point;
		Vector3 p3 = nodes[Mathf.Min(i + 2, nodes.Count - 1)].point;
		Vector3 m1 = (p2 - p0) * 0.5f;
		Vector3 m2 = (p3 - p1) * 0.5f;
		float u2 = u * u;
		float u3 = u2 * u;
		float h00 = 2f * u3 - 3f * u2 + 1f;
		float h10 = u3 - 2f * u2 + u;
		float h01 = -2f * u3 + 3f * u2;
		float h11 = u3 - u2;
		return p1 * h00 + m1 * h10 + p2 * h01 + m2 * h11;
	}

	private Quaternion GetRotationAtTime(float time) {
		float u;
		int i = FindSegment(time, out u);
		if (i < 0) {
			return nodes[0].rotation;
		}
		if (i >= nodes.Count - 1) {
			return nodes[nodes.Count - 1].rotation;
		}
		return Quaternion.Slerp(nodes[i].rotation, nodes[i + 1].rotation, u);
	}

	/// <summary>
	/// The segment holding time and the curve parameter in it; -1 before the first point and the
	/// last index at or after the last point.
	/// </summary>
	private int FindSegment(float time, out float u) {
		u = 0f;
		if (time <= nodes[0].time) {
			return -1;
		}
		for (int i = 0; i < nodes.Count - 1; i++) {
			if (time < nodes[i + 1].time) {
				float length = nodes[i + 1].time - nodes[i].time;
				float t = length > 0f ? (time - nodes[i].time) / length : 1f;
				u = Mathf.Lerp(nodes[i].range.x, nodes[i].range.y, t);
				return i;
			}
		}
		return nodes.Count - 1;
	}

	/// <summary>
	/// Advances by deltaTime and places target on the path. Returns false once the end is reached
	/// (the target is then on the last point).
	/// </summary>
	public bool Sample(Transform target, float deltaTime) {
		if (!running) {
			return false;
		}
		currentTime += deltaTime;
		float endTime = nodes[nodes.Count - 1].time;
		if (wrapMode == WrapMode.Once && currentTime >= endTime) {
			currentTime = endTime;
			running = false;
		}
		Vector3 position = GetHermiteAtTime(currentTime);
		target.position = position;
		if (rotationMode == RotationMode.InterpolateToTarget) {
			target.localRotation = GetRotationAtTime(currentTime);
		} else if (rotationMode == RotationMode.LookAtTarget) {
			Vector3 direction = position - lastPosition;
			if (direction.sqrMagnitude > 0.000001f) {
				target.rotation = Quaternion.LookRotation(direction);
			}
		}
		lastPosition = position;
		return running;
	}
}
