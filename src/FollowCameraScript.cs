using UnityEngine;

/// <summary>
/// Camera that trails followTarget at a fixed offset, swings to the mirrored angle when she turns,
/// eases toward zeroOffset near walls, tracks vertically inside a window and adds a shake on top.
/// </summary>
public class FollowCameraScript : CheckpointBehavior
{
    #region Inspector_Variables

    public Transform followTarget;

	public float turnAroundDuration = 1.0f;

	public float turnAroundRotateDuration = 1.0f;

	public float trackingWindowUpY; //How far along the Y axis to wait for the player to jump before tracking
	public float trackingWindowDownY; //How far down the player has to fall before tracking

    public float trackingOffsetDownY;

	public Vector3 equalizationTime; //Smooth out jerking camera

	public float fallSpeedCutoff; //How fast the player has to be falling before tracking

	public float fallSpeedRampUpFactor; //Scales how the tracking window moves with the height from the ground

	public float maxMagnetSpeed; //How fast the magnet pulls, per second up or down

	public float maxLookAheadDistance; //How far the magnet can go forward

	public float groundSearchDistance; //How close the player has to be to the ground in order to trigger the ground operator

	public float wallSearchDistance; //How far the camera searches for walls

	public float wallSearchMinHeightOffset; //World Y offset for when the raycast is low for the wall search

	public float wallSearchMaxHeightOffset; //World Y offset for when the raycast is high for the wall search

	public float shakeSpeed; //How fast the camera shakes

	public float shakeJitterFrequency; //How frequently the shake to wobbles up and down

	public float shakeJitterMagnitude; //The magnatude of the up and down shake

	public float shakeResetSpeed; //How fast the shake settles before returning to normal

	//The fov with which the iPad version plays
	public float iPadFieldOfView;
    #endregion

	#region Private_Variables

	private Vector3 followOffset; //Camera position relative to player's initial position
	
	private Vector3 currentOffset; //Current offset
	
	private Vector3 targetOffset; //Target offset based on direction
	
	private Vector3 magnetPoint; //A point in the level to magnetize to

	private Vector3 zeroOffset; //An offset with the x-value zeroed

	private Vector3 foundWallOffset; //Offset when the wall was found

	private Quaternion followAngle; //Forward camera rotation

	private Quaternion oppositeFollowAngle; //Backward camera rotation

	private Quaternion currentAngle; //Current camera rotation

	private Quaternion targetAngle; //Target camera rotation

	private Quaternion lastAngle; //Last camera rotation

	private Quaternion zeroAngle; //A camera rotation that has the y and z rotation set to zero
	
	private Quaternion foundWallAngle; //Camera rotation when the wall was found

	private Vector3 lastForward; //Last facing direction of the player

	private float turnAroundStart; //Time the turnaround was initiated

	private Vector3 turnAroundLastOffset; //Offset of the camera before turning around

	private Vector3 wallSearchOffsetDown; //Vector to push the camera down for the wall search

	private Vector3 wallSearchOffsetUp; //Vector to push the camera up for the wall search

	private float foundWallDistance; //Distance the camera was before it found a wall

	//Shake Variables

	private Vector3 currentShakeOffset; //Amount the camera is shifted up for the shake

	private float shakeMagnitude; //Height the camera shall shake

	private float shakeTimer; //Timer to manage shake stages

	private ShakeStage shakeStage; //What stage the shake is in

	private float shakeJitterDuration; //How long the camera wiggles

	private State currentState; //What operation is currently controling camera behavior
    #endregion
    
    #region WorkingVariables

	private Vector3 workVector; //A temporary Vector3 so we don't keep creating new ones

	private int shaftMode; //An integer to count how many shafts are being entered (zero means out of a shaft, one means inside a shaft).

	private Rect scrollBounds; //If there are boundaries for the scrolling, this is where they are at.

    #endregion

    #region Public_Properties

	public Transform FollowTarget
	{
		get{ return followTarget; }
		set{ followTarget = value; }
	}

	public Rect ScrollBounds
	{
		get{ return scrollBounds; }
		set{ scrollBounds = value; }
	}
	
	public Vector3 EqualizationTime
	{
		get{ return equalizationTime; }
		set{ equalizationTime = value; }
	}

    #endregion

    #region Public_Interface

	private void Start()
	{
		Reset();
	}

	/// <summary>
	/// Captures the scene layout as the baseline: followOffset and followAngle come from where the
	/// camera and target sit when this runs, so calling it after either has moved changes the
	/// baseline.
	/// </summary>
	public void Reset()
	{
		if(followTarget != null)
		{
			followOffset = transform.position - followTarget.position;
			followAngle = transform.rotation; //Save default camera angle
			// Mirror of the start angle around Y, used while the target faces left; for example a
			// yaw of 20 becomes -20.
			oppositeFollowAngle.eulerAngles = new Vector3(followAngle.eulerAngles.x,-followAngle.eulerAngles.y,followAngle.eulerAngles.z);
			lastForward = followTarget.right;
			targetOffset = followOffset;
			currentOffset = followOffset;
			currentAngle = followAngle;
			targetAngle = followAngle;
			lastAngle = followAngle;
			
			// Offset with x removed, the pose the camera eases into as a wall gets closer.
			zeroOffset = followOffset;
			zeroOffset.x = 0;
			zeroAngle.eulerAngles = new Vector3(followAngle.eulerAngles.x, 0, followAngle.eulerAngles.z);
			}
	
			wallSearchOffsetDown = Vector3.zero;
			wallSearchOffsetDown.y = wallSearchMinHeightOffset;
			wallSearchOffsetUp = Vector3.zero;
			wallSearchOffsetUp.y = wallSearchMaxHeightOffset;
			magnetPoint = Vector3.zero;
			turnAroundStart = 0;
			turnAroundLastOffset = currentOffset;
			currentState = State.None;
			currentPosition = transform.position;
			equalizationVelocity = Vector3.zero;
		 	shakeStage = ShakeStage.None;
			// Bounds of plus or minus 10000 act as no limit until ScrollBounds is set.
			scrollBounds.xMin = -10000;
			scrollBounds.yMin = -10000;
			scrollBounds.xMax = 10000;
			scrollBounds.yMax = 10000;
			shaftMode = 0;
	}
	
	#endregion
	
	#region Private_Methods

	//Magnet the camera towards the point
	private Vector3 SeekToMagnet(Vector3 position)
	{
		// A zero magnetPoint means no magnet, so a magnet exactly at the world origin is ignored.
		if(magnetPoint.sqrMagnitude > 0)
		{
			position.y = Mathf.MoveTowards(position.y, magnetPoint.y + followOffset.y, maxMagnetSpeed * Time.deltaTime);
		}
		
		return position;
	}
	
	//Camera tracks behind the player as she runs
	//Also prepares rotation and offset to turn around
	private void TurnAround()
	{
		targetOffset = followOffset;
		// Flips the horizontal offset to the side the target now faces; the x sign of right picks
		// the side.
		targetOffset.x = followOffset.x * Mathf.Sign(followTarget.right.x);
		lastForward = followTarget.right;
		turnAroundStart = Time.time;
		turnAroundLastOffset = currentOffset;
		targetAngle = followTarget.right.x > 0 ? followAngle : oppositeFollowAngle;
		lastAngle = currentAngle;
		// Zero makes the next wall hit record a new starting distance instead of blending from the
		// old one.
		foundWallDistance = 0;
	}
	
	//The camera searches for walls in front
	//The camera shifts either up or down depending on where it was searching for the wall in relation to the player
	private bool SearchForWalls()
	{
		bool wallFound =  false;

		RaycastHit hitSurface;

		if(FindWall(followTarget.position, followTarget.right, out hitSurface))
		{
			float distanceThisFrame = Mathf.Abs(hitSurface.point.x - followTarget.position.x);
			float blend = 0; //0 to 1

			if(foundWallDistance > 0)
			{
				// Blend amount from 0 at the first hit to 1 at the wall; with a first distance of
				// 8 and 2 now, it is 1 - 2/8 = 0.75.
				blend = 1 - (distanceThisFrame/foundWallDistance);
			}
			else
			{
				foundWallDistance = distanceThisFrame;
				foundWallOffset = currentOffset;
				foundWallAngle = currentAngle;
			}

			currentOffset = Vector3.Slerp(foundWallOffset, zeroOffset, blend);
			currentAngle = Quaternion.Slerp(foundWallAngle, zeroAngle, blend);
			
			// Restarts the turn-around clock from the wall pose so leaving the wall eases back
			// rather than snapping.
			turnAroundStart = Time.time;
			lastAngle = currentAngle;
			turnAroundLastOffset = currentOffset;
			wallFound = true;
		}
		else
		{
			foundWallDistance = 0;
		}

		return wallFound;
	}
	
	//If the player goes to the bottom of the window, the camera drops
	//If the player goes to the top of the window, the camera raises
	private Vector3 KeepInWindow()
	{
		Vector3 result = followTarget.position + currentOffset;
		
		// Keeps the last smoothed height so the camera holds still while the target stays inside
		// the window.
		result.y = currentPosition.y;

		bool grounded = false;

		RaycastHit hitSurface;
	
		//Check bottom and top of player
		Vector3 gravityDirection = Physics.gravity.normalized;

		int groundLayerMask = Constants.MakeLayerMask(new []{Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch});
		
		bool hadGroundHit = Physics.Raycast(followTarget.position, gravityDirection, out hitSurface, currentOffset.y + groundSearchDistance, groundLayerMask);
		
		if(hadGroundHit)
		{		
			// The hit must be within groundSearchDistance and face against gravity, so walls and
			// slopes steeper than about 60 degrees do not count as ground.
			if((followTarget.position.y - hitSurface.point.y <= groundSearchDistance) && (Vector3.Dot(hitSurface.normal, gravityDirection) < -0.5f)) //Player must be facing up too
			{
				grounded = true;
			}
			Debug.DrawLine(followTarget.position, hitSurface.point, Color.green);
		}
		else
		{
			Debug.DrawLine(followTarget.position, followTarget.position+gravityDirection*(currentOffset.y + groundSearchDistance), Color.magenta);
		}

		//Ground operation
		if(grounded)
		{
			float playerY = followTarget.position.y;
			
			float resultYOffset = playerY + currentOffset.y;
			result.y = resultYOffset;
			currentState = State.TrackingGrounded;

		}
		else if(followTarget.rigidbody.velocity.y < 0 || shaftMode > 0)
		{
			// Inside any shaft the camera always tracks downward, even while the target rises.
			if(shaftMode > 0)
			{
				currentState = State.TrackingAirDown; 
			}
			
			//Always track down, even after passing the window
			if(currentState != State.TrackingAirDown)
			{
				// Starts tracking down once the target drops below the window or falls faster than
				// fallSpeedCutoff.
				if(currentPosition.y - followTarget.position.y > trackingWindowDownY + currentOffset.y || followTarget.rigidbody.velocity.y < -fallSpeedCutoff)
				{
					currentState = State.TrackingAirDown;
				}
				
			}
			//Air-Down operation
			else if(currentState == State.TrackingAirDown)
			{
				//Keep camera contant always offset below the player
				float resultY = followTarget.position.y - trackingOffsetDownY;

				//if we're in a shaft, track the "highest" point. Otherwise move with the player until we're off the ground
				if(shaftMode == 0)
				{
					//Also track if the player will soon land on the ground
					workVector = followTarget.position;
					// Casts from the camera height above the target to find ground ahead of the
					// landing.
					workVector.y = currentPosition.y;

					bool haveHit = Physics.Raycast(workVector, gravityDirection, out hitSurface, currentOffset.y + groundSearchDistance, groundLayerMask);
					
					if(haveHit)
					{
						// Stops descending at the ground plus the normal offset and never moves
						// the camera up here.
						resultY = Mathf.Min(hitSurface.point.y + currentOffset.y + groundSearchDistance, currentPosition.y);
					}
				}

				result.y = resultY;
			}
		}
		//Air-up operation
		else if(followTarget.rigidbody.velocity.y > 0)
		{
			// Only lifts the camera once the target climbs more than trackingWindowUpY above it.
			if((followTarget.position.y - currentPosition.y) > trackingWindowUpY)
			{
				float resultY = (followTarget.position.y - trackingWindowUpY);
				result.y = resultY;
			}
			currentState = State.TrackingAirUp;	
		}
		
		return result;
	}
	
	//Shake the camera
	private Vector3 Shake(Vector3 targetPosition)
	{	
		switch(shakeStage)
		{
			//Shift the camera up to the peak of the shake
			case ShakeStage.Offset:
				shakeTimer += Time.deltaTime;
				
				currentShakeOffset.y = Mathf.MoveTowards(currentShakeOffset.y, shakeMagnitude, shakeSpeed * Time.deltaTime);
				
				//When we reach the peak, go on to stage 2
				if(Mathf.Approximately(shakeMagnitude, currentShakeOffset.y))
				{
					shakeStage = ShakeStage.Jitter;
					currentShakeOffset.y = shakeMagnitude;
					shakeTimer = 0;
				}
				
				break;
			
			//Wobble the camera before settling
			case ShakeStage.Jitter:
				// Accumulates each frame, so the wobble size also depends on the frame rate.
				currentShakeOffset.y += Mathf.Sin(shakeTimer * shakeJitterFrequency) * shakeJitterMagnitude;
				
				shakeTimer += Time.deltaTime;
				
				if(shakeTimer > shakeJitterDuration)
				{
					shakeStage = ShakeStage.Reset;
				}
				
				break;
			
			//Settle the camera back to its original spot
			case ShakeStage.Reset:
				currentShakeOffset.y = Mathf.MoveTowards(currentShakeOffset.y, 0, shakeResetSpeed * Time.deltaTime);
				
				//End the stage
				if(Mathf.Approximately(0, currentShakeOffset.y))
				{
					currentShakeOffset = Vector3.zero;
					shakeStage = ShakeStage.None;
				}
				
				break;
		}
		
		return targetPosition + currentShakeOffset;
	}
	
	private void Update()
	{
		if(followTarget != null)
		{			
			bool wallFound = false;
				
			// A change in facing starts a turn-around; wall search runs only on frames with no
			// turn.
			if(followTarget.right != lastForward)
			{
				TurnAround();
			}
			else
			{
				wallFound = SearchForWalls();
			}

			if(!wallFound)
			{
				float value;
				// Eases 0 to 1 over turnAroundDuration seconds, then stays at 1.
				value = Mathf.SmoothStep(0, 1, (Time.time-turnAroundStart) / turnAroundDuration);
				currentOffset = Vector3.Slerp(turnAroundLastOffset, targetOffset, value);
				
				currentAngle = Quaternion.Slerp(lastAngle, targetAngle, value);
			}

			transform.rotation = currentAngle;

			//Camera tracking
			Vector3 nextCameraPosition = KeepInWindow();
			
			//Magnetizing is more natural if the operators do nothing else to the camera at the same time
			//For example, if we magnetize in the above step, the camera will appear shaky		
			nextCameraPosition = SeekToMagnet(nextCameraPosition);
			
			//Keep the camera in a given range horizontally and vertically
			nextCameraPosition.x = Mathf.Clamp(nextCameraPosition.x, scrollBounds.xMin, scrollBounds.xMax);
			nextCameraPosition.y = Mathf.Clamp(nextCameraPosition.y, scrollBounds.yMin, scrollBounds.yMax);
			
			// Smoothly interpolate the camera position to avoid jumpiness
			Vector3 newPosition;
			
			// Smooths each axis with its own time, so horizontal and vertical lag can be tuned
			// apart.
			newPosition.x = Mathf.SmoothDamp(currentPosition.x, nextCameraPosition.x, ref equalizationVelocity.x, equalizationTime.x);
			newPosition.y = Mathf.SmoothDamp(currentPosition.y, nextCameraPosition.y, ref equalizationVelocity.y, equalizationTime.y);
			newPosition.z = Mathf.SmoothDamp(currentPosition.z, nextCameraPosition.z, ref equalizationVelocity.z, equalizationTime.z);

			// Stored before the shake is added so the shake never feeds back into tracking.
			currentPosition = newPosition;

			//Move the camera vertically if we're using the shake operator
			newPosition = Shake(newPosition);
			
			transform.position = newPosition;
		}
	}
	
	#endregion
	
	#region Helpers
	
	//Magnet Methods
	
	private void SetMagnetPoint(Vector3 point) 
	{
		magnetPoint = point;
	}
	
	//Shaft methods
	private void SetShaftMode(bool on)
	{
		// Counts nested shafts; leaving never drops below zero, so extra exits are ignored.
		if(on)
		{
			shaftMode++;
		}
		else
		{
			shaftMode = Mathf.Max(shaftMode - 1, 0);
		}
	}
	
	//Shake Methods
	
	public void SetShake(float magnitude, float jitterDuration)
	{
		shakeMagnitude = magnitude;
		shakeTimer = 0;
		shakeStage = ShakeStage.Offset;
		shakeJitterDuration = jitterDuration;
	}
	
	//Wall Methods
	
	//Searching for a wall
	//Ray must hit the surface and it must be the same distance from the ground, also we must be looking right at it(within 90 degree bounds)
	private bool FindWall(Vector3 position, Vector3 direction, out RaycastHit hitSurface)
	{
		bool wallFound = false;
		
		int wallLayerMask = Constants.MakeLayerMask(new []{Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch});

		bool haveHit = Physics.Raycast(position, direction, out hitSurface, wallSearchDistance, wallLayerMask);

		// Requires the wall to face the ray within about 25 degrees.
		if(haveHit && Vector3.Dot(hitSurface.normal, direction) < -0.9f)//Dot = -1 if we are exactly on. Account for floating point math inaccuracies
		{
			Debug.DrawLine(position, hitSurface.point, Color.green);
			RaycastHit hitSurfaceOffset;
			RaycastHit hitSurfaceOffset2;

			//Search 2 more rays, one up and one down to determine that we are smack on the wall and how far away the wall is
			
			Vector3 startPositionUp = position + wallSearchOffsetUp;
			Vector3 startPositionDown = position + wallSearchOffsetDown;
				
				bool hitSurfaceOffsetUp = Physics.Raycast(startPositionUp, direction, out hitSurfaceOffset, wallSearchDistance, wallLayerMask);
			
				bool hitSurfaceOffsetDown = Physics.Raycast(startPositionDown, direction, out hitSurfaceOffset2, wallSearchDistance, wallLayerMask);
			
			//We need all the hits
			if(hitSurfaceOffsetUp && hitSurfaceOffsetDown)
			{
				//All 3 rays have to be the same distance from their starting points
				if(Mathf.Approximately( (hitSurfaceOffset.point - startPositionUp).sqrMagnitude, (hitSurfaceOffset2.point - startPositionDown).sqrMagnitude))
				{
					if(Mathf.Approximately( (hitSurfaceOffset.point - startPositionUp).sqrMagnitude, (hitSurface.point - position).sqrMagnitude))
					{					
						//All the rays we shot out must be pointed at the wall
						wallFound = Vector3.Dot(hitSurfaceOffset.normal, direction) < -0.9f && Vector3.Dot(hitSurfaceOffset2.normal, direction) < -0.9f;
					}
				}	
			}
			
		Debug.DrawLine(startPositionUp, hitSurfaceOffsetUp ? hitSurfaceOffset.point : startPositionUp+direction*wallSearchDistance, hitSurfaceOffsetUp ? Color.green : Color.red);
		Debug.DrawLine(startPositionDown, hitSurfaceOffsetDown ? hitSurfaceOffset2.point : startPositionDown+direction*wallSearchDistance, hitSurfaceOffsetDown ? Color.green : Color.red);
		}

		return wallFound;
	}

	#endregion
	
	#region CheckpointInterface

	/// <summary>
	/// Saves the tracking values; turn-around, wall and shake progress are not saved.
	/// </summary>
	public override void SaveState()
	{		
		checkpointPosition = currentPosition;
		checkpointOffset = currentOffset;
		checkpointAngle = currentAngle;
		checkpointState = currentState;	
		checkpointShaftMode = shaftMode;
		checkpointFollowTarget = followTarget;
		checkpointScrollBounds = scrollBounds;	
		checkpointEqualizationTime = equalizationTime;
	}
	
	public override void RestoreState()
	{
		currentPosition = checkpointPosition;
		currentOffset = checkpointOffset;
		currentAngle = checkpointAngle;
		currentState = checkpointState;
		shaftMode = checkpointShaftMode;
		scrollBounds = checkpointScrollBounds;
		followTarget = checkpointFollowTarget;		
		equalizationTime = checkpointEqualizationTime;
	}
	
	//Checkpoints
	private Vector3 checkpointPosition; //Current position
	private Vector3 checkpointOffset; //Current offset
	private Quaternion checkpointAngle; //Current camera rotation
	private State checkpointState; //What operation is currently controling camera behavior
	private int checkpointShaftMode; //Shaft mode
	private Transform checkpointFollowTarget;
	private Rect checkpointScrollBounds;
	private Vector3 checkpointEqualizationTime;
	#endregion

	private Vector3 currentPosition; //Interpolated value for keeping the camera in tempo with the level and player

	private Vector3 equalizationVelocity; //Used with smooth damp

	#region States

	private enum ShakeStage
	{
		None = 0,
		Offset = 1,
		Jitter = 2,
		Reset = 3
	}

	private enum State
	{
		None = 0,
		TrackingGrounded = 1,
		TrackingAirDown = 2,
		TrackingAirUp = 3
	}

	#endregion
}
