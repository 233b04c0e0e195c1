/*
 * At Start, gives each control point a sphere collider of the set radius and a gravity-driven
 * rigidbody. When a controller is set, each body is also pinned to it with a FixedJoint.
 */
using UnityEngine;

public class PhysicsMesh : MonoBehaviour {
	public GameObject controller;
	public GameObject[] controlPoints;
	public float radius;
	public float maxDisplacement;
	public float springAmount;
	public float damperAmount;
	public float drag;
	private void Start() {
		for (int i = 0; i < controlPoints.Length; i++) {
			SphereCollider sphere = controlPoints[i].AddComponent<SphereCollider>();
			sphere.radius = radius;
			Rigidbody body = controlPoints[i].AddComponent<Rigidbody>();
			body.isKinematic = false;
			body.useGravity = true;
			// Bodies can move only in X and Y and cannot rotate.
			body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
			if (controller != null) {
				// One joint is added to the controller for each control point, so the controller
				// ends up with as many joints as there are points.
				FixedJoint joint = controller.AddComponent<FixedJoint>();
				joint.connectedBody = body;
			}
		}
	}
}
