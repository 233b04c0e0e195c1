using UnityEngine;

public class TouchOrbit : MonoBehaviour {
	/// <summary>
	/// The speed at which the camera moves.
	/// </summary>
	public float rotationSpeed;
	
	/// <summary>
	/// The speed at which the camera approaches/retreats its target.
	/// </summary>
	public float zoomSpeed;
	
	/// <summary>
	/// The minimum distances the camera can approach.
	/// </summary>
	public float minRadius;
	
	/// <summary>
	/// The max distance the camera can retreat.
	/// </summary>
	public float maxRadius;
	
	/// <summary>
	/// The target the camera orbits.
	/// </summary>
	public Transform lookAt;
	
	/// <summary>
	/// For visual effect, angles the camera from its target. Larger values "roll" the camera.
	/// </summary>
	public float offset;
	
	/// <summary>
	/// The angle from its target to start at.
	/// </summary>
	public float initialAngle;
		
	/// <summary>
	/// The previous position of the touch from the last frame
	/// </summary>
	private Vector2 lastTouchPosition;
		
	/// <summary>
	/// The radial angle the camera has orbited
	/// </summary>
	private float angle;
		
	/// <summary>
	/// The distance from the target that the camera is
	/// </summary>
	private float radius;
	
	/// <summary>
	/// Determine the orbit radius and initial angle based on the starting positions and
	/// initialize other parameters.
	/// </summary>
	private void Start () {
		
		// Calculate the camera's distance, computing only
		// in the XZ-plane (y = 0).
		Vector3 v = transform.position - lookAt.position;
		// Dropping the vertical component keeps the orbit radius a horizontal distance, so a
		// camera set above the target does not start farther out than its ground footprint.
		v.y = 0f;
		radius = v.magnitude;
		
		// Save off initial angle.
		angle = initialAngle;
		
		// Begin the camera placement.
		UpdatePosition();
    }
	
	/// <summary>
	/// On each frame, if it has been touched, store the new touch position, and compare against the
	/// previous position to determine rotation and distance. Then calculate new position.
	/// </summary>
	private void Update () {
		// Only the first touch in the game region drives the orbit; further fingers are ignored.
		TouchInput input = Singleton<TouchInput>.Instance;
		if(input.TouchCount() > 0)
		{
			//we pass touchount for the update even if no touch finish,began or move happened, so we need to skip other wise the previous
			//last touch position gets destroryed
			TouchInput.TouchRecord firstTouch = input.GetFirstGameRegionTouch() ;
			
			//the touch just began? just remember the touch position for next touch frame
			if(TouchInput.TouchTriggered(firstTouch))
			{
				// A new touch only seeds the reference point, so the first frame of a drag never
				// jumps by the distance from the previous touch.
				lastTouchPosition = firstTouch.position;
				return;
			}
			else if(TouchInput.TouchPressed(firstTouch))
			{
				// Delta is previous minus current, so dragging up gives a negative y and pulls the
				// camera in, and dragging right gives a negative x and increases the angle.
				Vector2 dtDistance =  lastTouchPosition - firstTouch.position;
				//Radius is simple!
				radius = Mathf.Clamp(radius + (dtDistance.y * zoomSpeed * Time.deltaTime), minRadius, maxRadius);
				// The angle is in radians and is never wrapped, so it grows without bound over a
				// long session; Sin and Cos still give the right position.
				angle=angle + (-dtDistance.x * rotationSpeed * Time.deltaTime);
				
				// The reference point is refreshed only while the touch is pressed, so a released
				// touch leaves the last drag position in place until the next touch begins.
				lastTouchPosition = firstTouch.position;
				UpdatePosition();
			}
		}
	}
	
	/// <summary>
	/// Positions the camera based on parameters and current input.
	/// </summary>
	private void UpdatePosition () {
		// Set camera's position
		var pos = this.transform.position;
		// The position circles lookAt in the XZ-plane; y is kept from the current position.
		pos.x = lookAt.position.x + Mathf.Sin(angle) * radius;
		pos.z = lookAt.position.z + Mathf.Cos(angle) * radius;
		transform.position = pos;
		
		// Calculate offset direction (perpendicular to the camera-target ray)
		Vector3 direction = (lookAt.position - transform.position).normalized;
		// The cross product with the camera's up vector gives a sideways vector, so the look point
		// is shifted left or right of the target.
		Vector3 cross = Vector3.Cross(direction, transform.up);
		// Scaling by radius keeps the sideways shift at the same fraction of the distance; for
		// example offset 0.1 at radius 10 shifts the look point by 1 unit, and at radius 20 by 2
		// units.
		cross *= offset * radius;
		
		// Set camera angles from its target
		// Multiply offset by the radius to provide consistent look from closest to farthest
		transform.LookAt(lookAt.position + cross);
	}
}
