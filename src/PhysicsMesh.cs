public class PhysicsMesh : UnityEngine.MonoBehaviour {
	public UnityEngine.GameObject controller;
	public UnityEngine.GameObject[] controlPoints;
	public float radius;
	public float maxDisplacement;
	public float springAmount;
	public float damperAmount;
	public float drag;
	public PhysicsMesh() {}
	/// <summary>
	/// Gives each control point a dynamic sphere body that stays in the Z plane and cannot rotate.
	/// With a controller, each one is fixed to it by a separate joint.
	/// </summary>
	private void Start() {
		for (int i = 0; i < controlPoints.Length; i++) {
			UnityEngine.SphereCollider sphere = controlPoints[i].AddComponent<UnityEngine.SphereCollider>();
			sphere.radius = radius;
			UnityEngine.Rigidbody body = controlPoints[i].AddComponent<UnityEngine.Rigidbody>();
			body.isKinematic = false;
			body.useGravity = true;
			body.constraints = UnityEngine.RigidbodyConstraints.FreezePositionZ | UnityEngine.RigidbodyConstraints.FreezeRotation;
			if (controller != null) {
				UnityEngine.FixedJoint joint = controller.AddComponent<UnityEngine.FixedJoint>();
				joint.connectedBody = body;
			}
		}
	}
}
