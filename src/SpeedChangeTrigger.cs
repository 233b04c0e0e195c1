/*
 * When any collider enters, switches the player between normal, fast and slow presets. Each preset
 * sets run speed, horizontal wall-jump force and camera equalization time. Start records the
 * player's and the camera's values as the normal preset, which the Normal case restores.
 */
using UnityEngine;

public class SpeedChangeTrigger : MonoBehaviour
{
	public enum SpeedType
	{
		Normal,
		Fast,
		Slow
	}

	public SpeedType speedType;

	public Vector3 fastSpeed;

	public Vector3 slowSpeed;

	public float fastSpeedWallJumpX;
	
	public float slowSpeedWallJumpX;

	public Vector3 fastCameraEqualizationTime;

	public Vector3 slowCameraEqualizationTime;

	private Vector3 normalSpeed;
	private float normalSpeedWallJumpX;
	private Vector3 normalCameraEqualizationTime;
		
	private KnightMotion player;
	private FollowCameraScript followCamera;

	private void Start()
	{
		var playerObject = GameObject.FindWithTag("Player");
		player = playerObject.GetComponentInChildren<KnightMotion>();
		// These are read only once, in Start, so Normal restores the values from that moment, not
		// values changed afterwards.
		normalSpeed = player.speed;
		normalSpeedWallJumpX = player.wallJumpForce.x;
		followCamera = Camera.main.GetComponent<FollowCameraScript>();
		normalCameraEqualizationTime = followCamera.EqualizationTime;
	}

	private void OnTriggerEnter(Collider other)
	{
		// The collider that entered isn't checked, so anything entering applies the preset.
		switch (speedType)
		{
		case SpeedType.Normal:
			player.Speed = normalSpeed;
			player.CurrentSpeedType = KnightMotion.SpeedType.Normal;
			// Only the x of the wall-jump force changes; y and z keep the player's current values.
			player.WallJumpForce = new Vector3(normalSpeedWallJumpX, player.wallJumpForce.y, player.wallJumpForce.z);
			followCamera.EqualizationTime = normalCameraEqualizationTime;
			break;
		case SpeedType.Fast:
			player.Speed = fastSpeed;
			player.CurrentSpeedType = KnightMotion.SpeedType.SpeedUp;
			player.WallJumpForce = new Vector3(fastSpeedWallJumpX, player.wallJumpForce.y, player.wallJumpForce.z);
			followCamera.EqualizationTime = fastCameraEqualizationTime;
			break;
		case SpeedType.Slow:
			player.Speed = slowSpeed;
			player.CurrentSpeedType = KnightMotion.SpeedType.SpeedDown;
			player.WallJumpForce = new Vector3(slowSpeedWallJumpX, player.wallJumpForce.y, player.wallJumpForce.z);
			followCamera.EqualizationTime = slowCameraEqualizationTime;
			break;
		}
		// The speed multiplier is reset to 1 after every switch, Normal included.
		player.SetSpeedMultiplier(1f);
	}
}
