using UnityEngine;

public class DummyKnightAnimation : MonoBehaviour {
	public Transform key;
	public float keyUnwindSpeed;
	public Animation animator;
	public AnimationClip runAnimation;
	public AnimationClip idleAnimation;
	
	private float lastKeyRotation;
	
	/// <summary>
	/// Faces right is the unrotated pose; left is a half turn about up.
	/// </summary>
	public void RunRight()
	{
		transform.localRotation = Quaternion.identity;
		if (animator != null) animator.Play("run");
	}
	
	public void RunLeft()
	{
		transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		if (animator != null) animator.Play("run");		
	}
	
	public void TurnRight()
	{
		transform.localRotation = Quaternion.identity;
	}
	
	public void TurnLeft()
	{
		transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
	}
	
	public void Stop()
	{
		if (animator != null) animator.Play("idle");				
	}
	
	/// <summary>
	/// Clips are registered under fixed names that the play calls rely on; if any is missing,
	/// nothing is registered.
	/// </summary>
	private void Awake()
	{
		if (animator != null && runAnimation != null && idleAnimation != null)
		{
			animator.AddClip(runAnimation, "run");
			animator.AddClip(idleAnimation, "idle");
			animator.Play("idle");
		}
	}
	
	private void LateUpdate()
	{
		if (key)
		{
			// This frame's angle is applied on top of the current rotation, so the key turns at
			// keyUnwindSpeed degrees a second and stops when the speed is zero.
			lastKeyRotation = keyUnwindSpeed * Time.deltaTime;
			Quaternion rotation = key.localRotation;
			rotation *= Quaternion.AngleAxis(lastKeyRotation, Vector3.up);
			key.localRotation = rotation;
		}
	}
}
