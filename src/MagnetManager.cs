using UnityEngine;

/// <summary>
/// Pulls its rigidbody toward the average of up to maxAttachments points and turns gravity off
/// while any are attached.
/// </summary>
public class MagnetManager : MonoBehaviour {
	/******************************************************************************
  * attributes
  ******************************************************************************/
	public int maxAttachments = 10;
	public float attractSpeed = 1.0f;
	public Vector2 noiseMagnitude = new Vector2();
	public Vector2 noiseFrequency = new Vector2(1, 1);
	public float dragSpeed;
	public float smoothMultiplier = 1.0f;
	public bool showDebugLines = false;
	
	private Transform[] attachmentPoints;
	private int count;
	private bool useGravityCache;

	private Vector3 noise;
	private Vector3 attachPointCenterPosition;
	
	/******************************************************************************
  * Setup
  ******************************************************************************/
	void Start () {
		// The array is sized once at Start, so changing maxAttachments later has no effect.
		attachmentPoints = new Transform[maxAttachments];
		noise = Vector3.zero;
	}
	
	/******************************************************************************
  * Attract toward the centerpoint (weighted average of all things attracted)
  ******************************************************************************/
	void Update () {
		if (count > 0) {
			if (showDebugLines) {
				for (int i = 0; i < count; ++i) {
					Debug.DrawLine(transform.position, attachmentPoints[i].position, Color.green);
				}
			}
			
			// Use sin functions to introduce some noise into the motion of the manager object
			noise.x = Mathf.Sin(Time.time * noiseFrequency.x) * noiseMagnitude.x;
			noise.y = Mathf.Sin(Time.time * noiseFrequency.y) * noiseMagnitude.y;
			
			// Move towards the centerpoint of the attached objects, and apply a little bit of noise
			RecalculateCenter();
			Vector3 attachVector = attachPointCenterPosition + noise - transform.position; // Vector causing attraction
			rigidbody.AddForce(attachVector * attractSpeed); // attraction
			// Also moves the object directly, with a step proportional to distance, so large gaps
			// close quickly.
			transform.position = Vector3.MoveTowards(transform.position, attachPointCenterPosition + noise, (attachVector.magnitude * smoothMultiplier) * Time.deltaTime); // Smooth over large distances			 
			 
			// Apply a drag force to bring the objects position towards the actual position of the physics object. This allows the physics objects to slow down
			Vector3 dragVelocity = rigidbody.velocity.normalized * dragSpeed;
			Vector3 newVelocity = rigidbody.velocity - dragVelocity;
			
			if (Mathf.Sign(newVelocity.x) != Mathf.Sign(rigidbody.velocity.x)) {
				newVelocity.x = 0;
			}
			
			if (Mathf.Sign(newVelocity.y) != Mathf.Sign(rigidbody.velocity.y)) {
				newVelocity.y = 0;
			}
			
			if (Mathf.Sign(newVelocity.z) != Mathf.Sign(rigidbody.velocity.z)) {
				newVelocity.z = 0;
			}
			
			rigidbody.velocity = newVelocity;
		}
	}
	
	/******************************************************************************
  * Find a location in the list
  * Returns -1 if not found
  ******************************************************************************/
	private int FindAttachmentPoint(Transform point) {
		int index = -1;
		for (int i = 0; i < count; ++i) {
			if (attachmentPoints[i] == point) {
				index = i;
				
				break;
			}
		}
		
		return index;
	}
	
	/******************************************************************************
  * Add to the object's list of attractors
  ******************************************************************************/
	private void AddAttachmentPoint(Transform point) {
		// Stop people from adding attachments past the max
		// And stop them from adding the same attachment multiple times
		if (count + 1 <= maxAttachments && FindAttachmentPoint (point) == -1) {
			attachmentPoints[count] = point;
			
			++count;
			if (count == 1) {
				// The gravity setting is saved only on the first attachment and restored when the
				// count reaches zero.
				useGravityCache = rigidbody.useGravity;
			}
			
			rigidbody.useGravity = false;
			
			RecalculateCenter();
		}
	}
	
	/******************************************************************************
  * remove from the object's list of attractors
  ******************************************************************************/
	private void RemoveAttachmentPoint(Transform point) {
		int index = FindAttachmentPoint(point);
		
		if (index != -1) {
			// Swap-remove: the last entry fills the gap, so the order of points is not kept.
			attachmentPoints[index] = attachmentPoints[count - 1];
			attachmentPoints[count - 1] = null;
			--count;
			
			if(count == 0) {
				rigidbody.useGravity = useGravityCache;
			} else {
				RecalculateCenter();
			}
		}
	}
	
	/******************************************************************************
  * Calculate the weighted average
  ******************************************************************************/
	private void RecalculateCenter() {
		if (count > 0) {
			attachPointCenterPosition = attachmentPoints[0].position;
			for (int i = 1; i < count; ++i) {
				attachPointCenterPosition = attachPointCenterPosition + attachmentPoints[i].position;
			}
			
			// A plain mean of the points; every point has equal weight.
			attachPointCenterPosition = attachPointCenterPosition / count;
		}
	}
}
