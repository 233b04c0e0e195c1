/*
 * Flies the camera from a start pose near its follow target to the pose it had when Setup was
 * called, over duration seconds, then gives control back to the normal camera components and
 * removes itself. Awake finds those components and disables the target's KnightMotion. Setup must
 * run before Play, because it records the end pose and moves the camera to the start.
 */
using UnityEngine;

public class IntroCameraMotion : MonoBehaviour
{
	
	public Vector3 offsetFromTarget;
	public Vector3 angle;
	public float duration;
	
	Transform target;
	Vector3 startPosition;
	Quaternion startRotation;
	Vector3 targetPosition;
	Quaternion targetRotation;
	float remainingTime;
	
	public float Duration {
		get { return duration; }
	}
	
	FollowCameraScript followCam;
	
	bool playing = false;
	
	CameraKeepZ keepZCam;

	void Awake()
	{
		followCam = gameObject.GetComponent<FollowCameraScript>();
		
		if(followCam != null) {
			target = followCam.FollowTarget;
			KnightMotion motion = target.GetComponent<KnightMotion>();
			if(motion != null)
				motion.enabled = false;
		}
		
		keepZCam = gameObject.GetComponent<CameraKeepZ>();
	}
	
	public void Setup()
	{
		targetPosition = transform.position;
		targetRotation = transform.localRotation;
		
		// target is set only when Awake found a FollowCameraScript, so Setup needs one on this
		// object.
		startPosition = target.position + offsetFromTarget;
		startRotation = Quaternion.Euler(angle);
		
		transform.position = startPosition;
		transform.localRotation = startRotation;

		remainingTime = duration;
		
		if(followCam != null)
			followCam.enabled = false;
		
		if(keepZCam != null)
			keepZCam.enabled = false;
	}
	
	
	public void Play()
	{
		playing = true;
	}
	
	void Update()
	{
		if(playing) {
			remainingTime -= Time.deltaTime;
			if(remainingTime < 0) {
				transform.position = targetPosition;
				transform.localRotation = targetRotation;
				
				if(followCam != null) {
					followCam.enabled = true;
					followCam.Reset();
					KnightMotion motion = target.GetComponent<KnightMotion>();
					if(motion != null)
						motion.enabled = true;
				}
				
				if(keepZCam != null) {
					keepZCam.enabled = true;
				}
				
				// Only this component is destroyed, so the camera and its re-enabled components
				// keep running.
				GameObject.Destroy(this);
			}
			else {
				// ratio rises from 0 to 1 as time runs out: with duration 2 and 0.5 seconds left,
				// ratio is 0.75.
				float ratio = 1 - remainingTime / duration;
				Vector3 temp = transform.position; 
				temp.x = Mathfx.Hermite(startPosition.x, targetPosition.x, ratio);
				temp.y = Mathfx.Hermite(startPosition.y, targetPosition.y, ratio);
				temp.z = Mathfx.Hermite(startPosition.z, targetPosition.z, ratio);
				transform.position = temp;
				// The camera turns by the eased fraction of the full angle: with an eased value of
				// 0.5 and a 90 degree difference, it turns 45 degrees from the start.
				transform.localRotation = 
					Quaternion.RotateTowards(startRotation, targetRotation, 
					                         Mathfx.Hermite(0, 1, ratio) * Quaternion.Angle(startRotation, targetRotation));
			}
		}
	}
}
