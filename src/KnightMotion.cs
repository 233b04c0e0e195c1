using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles player movement
/// </summary>
public class KnightMotion : CheckpointBehavior {
	/// <summary>
	/// Attack types
	/// </summary>
	public enum AttackType{
		None,
		ShieldUp,
		Sword,
	}

	public enum MovementStyle{
		Normal,
		Slide,
		WallSlide,
		Death,
		Victory,
		Failure,
	}

	/// <summary>
	/// Speed modifier
	/// </summary>
	public enum SpeedType{
		Normal,
		SpeedUp,
		SpeedDown,
	}

	/// <summary>
	/// Gets the movement style (Normal, Slide, WallSlide, Death)
	/// </summary>
	/// <value>Style</value>
	public MovementStyle Style{
		get{
			return this.currentStyle;
		}
	}

	/// <summary>
	/// Gets the current attack
	/// </summary>
	/// <value>The attack</value>
	public AttackType Attack{
		get{
			return this.currentAttack;
		}
	}

	/// <summary>
	/// Gets whether the player is on the ground.
	/// </summary>
	/// <value><c>true</c> if grounded; otherwise, <c>false</c>.</value>
	public bool Grounded{
		get{
			return this.touchingGround;
		}
	}
	
	/// <summary>
	/// Gets whether the player is currently double jumping.
	/// </summary>
	/// <value><c>true</c> if double jumped; otherwise, <c>false</c>.</value>
	public bool DoubleJumped{
		get{
			return this.doubleJumped;
		}
	}

	/// <summary>
	/// Gets or sets the player's movement speed.
	/// </summary>
	/// <value>The player's movement speed.</value>
	public Vector3 Speed{
		get{
			return this.speed;
		}
		set{
			this.speed = value;
			// speedMagnitude is kept in step, but currentSpeed only picks up the new value on the
			// next change of state or attack.
			this.speedMagnitude = this.speed.magnitude;
		}
	}

	/// <summary>
	/// Gets or sets the player's current speed type
	/// </summary>
	/// <value>The current speed type</value>
	public SpeedType CurrentSpeedType{
		get{
			return this.currentSpeedType;
		}
		set{
			this.currentSpeedType = value;
		}
	}

	/// <summary>
	/// Gets or sets the wall jump force.
	/// </summary>
	/// <value>The wall jump force.</value>
	public Vector3 WallJumpForce{
		get{
			return this.wallJumpForce;
		}
		set{
			this.wallJumpForce = value;
		}
	}

	/// <summary>
	/// True if the player bounced off of the bouncyPad and is allowed to double jump
	/// </summary>
	/// <value><c>true</c> if bouncy pad double jumped; otherwise, <c>false</c>.</value>
	public bool BouncyDoubleJumped{
		get{
			return this.bouncyPadDoubleJumped;
		}
	}

	private void Awake(){
		// Copy the normal collider into the world collider
		CopyCollider(this.normalCollider, this.worldCollider);
		this.normalCollider.gameObject.SetActive(false);
		this.slideCollider.gameObject.SetActive(false);

	}

	/// <summary>
	/// Shared by Start and RestoreState. It sets up only runtime state and leaves the configured
	/// speed and forces alone.
	/// </summary>
	private void Reset(){
		// Set up starting state based on editor settings
		this.speedMagnitude = this.speed.magnitude;
		this.currentSpeed = this.speed;
		this.movementDirection = transform.right;
		this.lastDown = Physics.gravity;
		this.lastDown.Normalize();

		this.shieldUpVolume.SetActive(false);
		this.swordVolume.SetActive(false);
		this.currentState = State.Running;
		this.attackStartTime = 0;
		this.currentAttack = AttackType.None;
		this.currentStyle = MovementStyle.Normal;
		this.levelResetPending = false;

		this.rigidbody.isKinematic = false;
		this.rigidbody.useGravity = true;
		this.rigidbody.velocity = Vector3.zero;
		this.deathPosition = Vector3.zero;

		CopyCollider(this.normalCollider, this.worldCollider);
		this.normalCollider.gameObject.SetActive(false);
		this.slideCollider.gameObject.SetActive(false);

		this.frozen = false;
		this.inSmallMode = false;

		this.firstFrame = true;
	}

	// Use this for initialization
	void Start () {
		Reset();

		this.inventory = GetComponent<KnightInventory>();

		this.invincibleDebug = false;

		this.trackObjectivesAvailable = Singleton<TrackObjectives>.Exists;
	}
	
	// Update is called once per frame
	void Update () {
		// While frozen or paused, input, timers and states do not advance.
		if(this.frozen || Time.timeScale == 0f){
			return;
		}

		// Get user inputs
		UpdateInput();

		// The life countdown starts on the first active frame, not in Start. UpdateInput ignores
		// input on that frame.
		if(this.firstFrame){
			// Start the life countdown on the first frame
			this.inventory.BeginLifeCountdown();
			
			this.firstFrame = false;
		}

		// Manage attak states (waiting for user input to finish)
		UpdateAttack();

		// Manage player states (running, jumping, wall slide, dash, etc)
		UpdateState();

		if(this.invincibleDebug){
			// Refill life
			this.inventory.ActionSuccessful();
		}

		// Scaling by 2 exactly reverses the 0.5 applied in Hit.
		if(this.inSmallMode && this.smallTimer < Time.time){
			this.inSmallMode = false;
			transform.localScale *= 2f;
		}

		if(this.currentStyle == MovementStyle.Slide && this.trackObjectivesAvailable){
			Singleton<TrackObjectives>.Instance.Rolling();
		}

		// Runs after the state update so it clears any horizontal velocity the state just set.
		if(this.runInPlace){
			Vector3 v = rigidbody.velocity;
			v.x = 0f;
			rigidbody.velocity = v;
		}
	}

	private void Hit(HitRecord hit){
		bool respondedTo = false;
		if(hit.Type == HitRecord.HitType.KillInstantly){
			// Instant kill - player keeps going /////////////////////////////////////////////////////////////////////
			RecordDeath(HitRecord.HitType.KillInstantly, false);
			respondedTo = true;
			Die();
		}else if(hit.Type == HitRecord.HitType.Bouncy){
			// Bounce off of a bouncypad /////////////////////////////////////////////////////////////////////////////
			if(Time.time - this.lastBouncyPadTime > this.bouncyPadActivationDelay){
				this.bouncyPadDoubleJumped = true;
				this.doubleJumped = false;

				Vector3 forceMultiplier = this.bouncyPadForce;
				Vector3 direction = transform.right + transform.up;

				this.workspaceVector = this.rigidbody.velocity;
				this.workspaceVector.y = 0;
				this.rigidbody.velocity = this.workspaceVector;
				this.rigidbody.velocity += Vector3.Scale(forceMultiplier, direction);
				this.lastBouncyPadTime = Time.time;

				// A bounce during a death stays a death, moved into the air state.
				if(this.currentState != State.DieGround && this.currentState != State.DieAir){
					SetState(State.Jump);
				}else{
					SetState(State.DieAir);
				}
			}
		}else if(hit.Type == HitRecord.HitType.Shrink){
			// Set player into small mode ////////////////////////////////////////////////////////////////////////////
			if(!this.inSmallMode){
				this.inSmallMode = true;
				transform.localScale *= 0.5f;	
				this.smallTimer = Time.time + 5f;
			}
		}else if(hit.Type == HitRecord.HitType.Water || hit.Type == HitRecord.HitType.Pit || hit.Type == HitRecord.HitType.Lava){
			// Falling into pit / water or lava ///////////////////////////////////////////////////////////////////////
			RecordDeath(hit.Type, false);
			respondedTo = true;
			this.SetState(State.DiePit);
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}else if(hit.Type == HitRecord.HitType.PitKeepFalling){
			// Falling into bottomless pit ////////////////////////////////////////////////////////////////////////////
			RecordDeath(hit.Type, false);
			respondedTo = true;
			this.SetState(State.DieAir);
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}else if(hit.Type == HitRecord.HitType.DisconnectCamera){
			// Diconnect the camera from player ///////////////////////////////////////////////////////////////////////
			GameObject camera = GameObject.FindWithTag("MainCamera");

			if(camera != null){
				FollowCameraScript fcs = camera.GetComponent<FollowCameraScript>();
				if(fcs){
					fcs.FollowTarget = null;
				}
			}

			respondedTo = true;
		}else if(hit.Type == HitRecord.HitType.TimeDepleted){
			// Stop the level timer ///////////////////////////////////////////////////////////////////////////////////
			for(int i = 0; i < this.takeHitDelegates.Count; i++){
				if(this.takeHitDelegates[i](hit.Type)){
					break;
				}
			}
		}else if(hit.Type == HitRecord.HitType.TimeOver){
			// Player dies from time runs out /////////////////////////////////////////////////////////////////////////
			this.deathHitType = HitRecord.HitType.TimeOver;
			this.deathPosition = transform.position;
			TakeHitTime(this.deathHitType);
			respondedTo = true;
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}else if(hit.Type == HitRecord.HitType.Breakable){
			// Breakable wall /////////////////////////////////////////////////////////////////////////////////////////
			respondedTo = hit.Collider != this.swordVolume.collider;
		}else if(hit.Type == HitRecord.HitType.Fairy){
			// Fairy //////////////////////////////////////////////////////////////////////////////////////////////////
			bool fairyHit = hit.Collider == this.swordVolume.collider;
			respondedTo = !fairyHit;

			if(fairyHit){
				gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
			}
		}else if(hit.Type == HitRecord.HitType.Bowling){
			// Bowling hit ////////////////////////////////////////////////////////////////////////////////////////////
			respondedTo = this.currentStyle == MovementStyle.Slide;
			if(respondedTo){
				gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
			}
		}else if( hit.Type == HitRecord.HitType.Default || 
					hit.Type == HitRecord.HitType.ShieldBlockable || 
					hit.Type == HitRecord.HitType.ShieldBlockableFire ||
					hit.Type == HitRecord.HitType.ShieldBlockableArrow ||
					hit.Type == HitRecord.HitType.Rain ||
					hit.Type == HitRecord.HitType.Lava ||
					hit.Type == HitRecord.HitType.DeathCoin ||
					hit.Type == HitRecord.HitType.Enemy){
			// Generic hit ////////////////////////////////////////////////////////////////////////////////////////////
			// Point a third of the way from the other object towards the player
			Vector3 hitPoint = this.transform.position - hit.Other.transform.position;
			hitPoint /= 3;
			hitPoint += hit.Other.transform.position;

			// Generic hit ////////////////////////////////////////////////////////////////////////////////////////////
			bool blocked = false;

			bool success = false;

			bool swordCollider = hit.Collider == this.swordVolume.collider;

			if(	hit.Type == HitRecord.HitType.ShieldBlockable || 
				hit.Type == HitRecord.HitType.ShieldBlockableFire ||
				hit.Type == HitRecord.HitType.ShieldBlockableArrow){
				// ShieldBlockable ////////////////////////////////
				if(this.currentAttack == AttackType.ShieldUp){
					// Blocked by shield
					blocked = true;
					success = true;

					if(hit.Type == HitRecord.HitType.ShieldBlockableFire){
						// Burn the enemy
						gameObject.SendMessage("ReceivedHit", HitRecord.HitType.WindUpKey, SendMessageOptions.DontRequireReceiver);
					}
				}
			}else if(hit.Type == HitRecord.HitType.Rain){
				// Rain ///////////////////////////////////////////
				if(this.currentAttack == AttackType.ShieldUp){
					// Blocked by shield
					blocked = true;
				}else{
					// Hit by rain, start to drown

					RecordDeath(hit.Type, false);

					SetState(State.DieRain);

					gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
				}
			}else if(hit.Type == HitRecord.HitType.Enemy){
				// Enemy //////////////////////////////////////////
				// Check if hit by sword
				if(hit.Collision != null){
					for(int i = 0; i < hit.Collision.contacts.Length; i++){
						ContactPoint point = hit.Collision.contacts[i];
						if(point.thisCollider == this.swordVolume.collider || point.otherCollider == this.swordVolume.collider){
							swordCollider = true;
						}
					}
				}
			}

			// During a sword attack, any enemy hit is blocked even without sword contact. Damage
			// is dealt only when the sword touched it.
			if(this.currentAttack == AttackType.Sword){
				// Check if attack sword is active
				blocked = swordCollider || hit.Type == HitRecord.HitType.Enemy;
				if(swordCollider && hit.Type == HitRecord.HitType.Enemy){
					// Deals damage
					success = true;
				}
			}

			// Only unblocked hits go to the delegates. Every delegate is called, and any that
			// returns true marks the hit as blocked and successful.
			if(!blocked){
				// Check to see if attack captured this this ////////////////////////////////////////
				for(int i = 0; i < this.takeHitDelegates.Count; i++){
					if(this.takeHitDelegates[i](hit.Type)){
						success = true;
						blocked = true;
					}
				}
			}

			// Determine how to respond
			if(success){
				gameObject.SendMessage("ActionSuccessful", hitPoint, SendMessageOptions.DontRequireReceiver);
			}else if(!blocked){
				TakeHit(hit.Type);
			}

			respondedTo = !blocked;
		}else{
			// Unknown hit, just send the even ////////////////////////////////////////////////////////////////////////
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
			respondedTo = true;
		}

		// The other object always gets HitResponse. respondedTo is false when the player blocked
		// or did not react.
		hit.Other.SendMessage("HitResponse", respondedTo, SendMessageOptions.DontRequireReceiver);
	}

	private void RecordDeath(HitRecord.HitType type, bool diedFromTime){
		this.deathPosition = transform.position;
		this.deathHitType = type;

		Analytics.LogEventWithPosition("Levels:Died:" + Singleton<GameProgression>.Instance.GetCurrentLevel(), transform.position);

		Singleton<HUDManager>.Instance.Died(diedFromTime);
	}
	
	private void TakeHit(HitRecord.HitType type){
		// Instantly kills player /////////////////////////////////////////////////////////////////////////////////////
		
		if(!this.invincibleDebug && this.currentState != State.DieGround && this.currentState != State.DieAir && this.currentState != State.DiePit && !this.levelIsOver && this.currentState != State.DieRain && this.currentState != State.TimeOver){
			if(type == HitRecord.HitType.Rain || type == HitRecord.HitType.Lava){
				if(this.currentState != State.DieAir || this.currentState != State.DieGround){
					this.rigidbody.velocity = Vector3.zero;
				}
			}else{
				// Just send player backwards
				SetState(State.DieAir);
				
				Vector3 velocity = this.knockbackVelocity;
				// Knockback X follows the facing, so a positive knockbackVelocity.x keeps pushing
				// in the running direction.
				velocity.x *= this.movementDirection.x;
				this.rigidbody.velocity = velocity;
			}

			RecordDeath(type, false);
		}
	}

	private void TakeHitTime(HitRecord.HitType type){
		// A time-out counts only when the player is not already dying or finished.
		if(!this.invincibleDebug && this.currentState != State.DieGround && this.currentState != State.DieAir && !this.levelIsOver && this.currentState != State.TimeOver && this.currentState != State.DieRain && this.currentState != State.DiePit){
			SetState(State.TimeOver);
			
			this.rigidbody.velocity = Vector3.zero;

			RecordDeath(type, true);
		}
	}

	private void Die(){
		// levelResetPending makes sure the progression is told and the level is reset only once
		// per death. Reset clears the flag.
		if(!this.invincibleDebug && !this.levelIsOver && !this.levelResetPending){
			this.levelResetPending = true;

			// Stop life countdown
			this.inventory.StopLifeCountdown();
			
			// Notify game progression that the player died
			Singleton<GameProgression>.Instance.PlayerDeath(this.deathPosition, this.deathHitType);

			// Reset the level
			Singleton<GameProgression>.Instance.ResetLevel();
		}
	}

	/// <summary>
	/// Applies speed multiplier to the player.
	/// </summary>
	private void SpeedUp(){
		// Uses the base speed, so repeated calls do not compound. Speed (4,0,0) with a multiplier
		// of 2 gives magnitude 8.
		this.currentSpeed = this.speed*this.speedUpMultiplier;
		this.speedMagnitude = this.currentSpeed.magnitude;
	}

	/// <summary>
	/// Applies a custom speed modifier to the player.
	/// </summary>
	public void SetSpeedMultiplier(float multiplier){
		this.currentSpeed = this.speed*multiplier;
		this.speedMagnitude = this.currentSpeed.magnitude;
	}
	
	/// <summary>
	/// Player was teleported
	/// </summary>
	private void Teleported(){
		// Mark player as in the air
		this.touchingGround = false;
	
		// Set movement direction and time
		this.lastDown = -transform.up;
	}

	/// <summary>
	/// Freezes player's motion.
	/// </summary>
	public void Freeze(){
		this.frozen = true;
		this.rigidbody.isKinematic = true;
	}

	/// <summary>
	/// Unfreeze player's motion.
	/// </summary>
	private void Unfreeze(){
		this.frozen = false;
		this.rigidbody.isKinematic = false;
	}

	public void RegisterTakeHitDelegate(TakeHitDelegate handler){
		this.takeHitDelegates.Add(handler);
	}

	public void UnregisterTakeHitDelegate(TakeHitDelegate handler){
		this.takeHitDelegates.Remove(handler);
	}

	/// <summary>
	/// Manages player state during the end of a level
	/// </summary>
	/// <param name="position">Position to center player front 'collider' on.</param>
	/// <param name="victory">If set to <c>true</c> animate player victory.</param>
	public void LevelEnd(Vector3 position, bool victory){
		SetState(State.Running);
		SetAttack(AttackType.None);

		if(victory){
			this.currentStyle = MovementStyle.Victory;
		}else{
			this.currentStyle = MovementStyle.Failure;
		}
		
		Freeze();

		this.inventory.StopLifeCountdown();
		
		// Set flag to keep player from getting hit during victory.
		this.levelIsOver = true;

		CopyCollider(this.normalCollider, this.worldCollider);
		AnchorToFloor();
		
		// Snap to victory/failure position X
		Vector3 p = transform.position;
		// Only X is snapped. Y comes from AnchorToFloor just before.
		p.x = position.x;
		transform.position = p;
		
		// Rotate player to face the right way
		transform.rotation = transform.rotation*Quaternion.AngleAxis(90*Mathf.Sign(transform.right.x), Vector3.up);
	}

	/// <summary>
	/// Snaps to position. Used by tutorials to place player after warping them
	/// behind the tutorial screen.
	/// </summary>
	/// <param name="position">The new player position.</param>
	public void SnapToPosition(Vector3 position){
		SetState(State.Running);
		transform.position = position;

		rigidbody.velocity = Vector3.zero;
		// The player is marked airborne, but RunOnGround right after sets grounded again if a
		// floor is found.
		this.Teleported();

		RunOnGround();
	}

	/// <summary>
	/// Gets current player input.
	/// </summary>
	private void UpdateInput(){
		InputManager input = Singleton<InputManager>.Instance;

		if(this.firstFrame){
			return;
		}

		// Some actions cannot be performed during level end and player death
		if(
			this.currentState == State.DieAir || 
			this.currentState == State.DieGround || 
			this.currentState == State.DiePit || 
			this.currentState == State.DieRain ||
			this.currentState == State.TimeOver ||
			this.currentState == State.RestartWait){
			return;
		}

		/**
		 * Input::::
		 * 
		 * Jump - Can Jump
		 * 		Running		-Jump
		 * 		Slide		-Jump
		 * 		WallSlide	-Jump
		 * 		Jump		-Double Jump/Freefall
		 * 		Fall		-WallJump, Double Jump, LandSlide
		 * 
		 * Slide - Can Slide
		 * 		Running
		 * 		Jump
		 * 		Fall
		 * 
		 * ShieldUp - Can ShieldUp
		 * 		All other states
		 * 
		 * Sword - Can Sword
		 * 		All other states
		 * 
		 */

		if(input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Jump)) && this.inventory.JumpAllowed){
			// Process jump input / double jump / wall jump
			if(this.currentState == State.Running || (this.currentState == State.Slide && this.touchingGround && !this.lowCeiling)){
				// Jump from ground
				SetState(State.Jump);
				rigidbody.velocity += Vector3.Scale(jumpForce, transform.right + transform.up);
			}else if(this.currentState == State.WallSlide && this.inventory.WallJumpAllowed){
				// Wall jump, wall jumps are always allowed in sliding on wall

				// Reset doubleJump
				this.doubleJumped = false;
				this.bouncyPadDoubleJumped = false;

				// Reset wall jump hit delay
				this.lastWallHitTime = 0;

				// Add velocity
				this.workspaceVector = this.rigidbody.velocity;
				this.workspaceVector.y = 0;
				this.rigidbody.velocity = this.workspaceVector;
				this.rigidbody.velocity += Vector3.Scale(wallJumpForce, transform.right + transform.up);

				// Kill drag
				this.rigidbody.drag = 0;
				this.currentStyle = MovementStyle.Normal;

				// Set jump state
				SetState(State.Jump);
			}else if(this.currentState == State.Jump || this.currentState == State.Fall){
				bool bouncePadDelay = (Time.time - this.lastBouncyPadTime < this.bouncyPadJumpDelay);
				// A double jump needs a recorded ground time, more than doubleJumpActivationDelay
				// since leaving the ground, and no bouncy pad hit within bouncyPadJumpDelay. This
				// keeps one press from counting as both the ground jump and the double jump.
				bool secondJumpDelay = 	this.inventory.DoubleJumpAllowed && 
										this.lastGroundedTime > 0 && 
										(Time.time - this.lastGroundedTime) > this.doubleJumpActivationDelay &&
										!bouncePadDelay;
				bool wallHitDelay = 	this.inventory.WallJumpAllowed && 
										this.lastWallHitTime > 0 && 
										(Time.time - this.lastWallHitTime) < this.wallJumpActivationWindow;

				// Before attempting to double jump or jumping, check for a wall
				RaycastHit hit;
				// This check only runs when no recent wall hit is open. A wall found within
				// wallJumpSearchDistance turns the player and forces the wall-jump branch below,
				// so the wall jump takes priority over the double jump.
				if(!wallHitDelay && FindWall(this.transform.right, out hit, this.wallJumpSearchDistance, true)){
					// Get the hit at this moment
					HitWall();

					// Set the player to stick on it
					this.workspaceVector = this.transform.position;
					float direction = Mathf.Sign(this.transform.position.x - hit.point.x);
					// Only half the collider extent is used here, so the player is pulled closer
					// to the wall than SnapToWall's full extent plus 0.01. The next jump then
					// starts from against the wall.
					this.workspaceVector.x = hit.point.x + this.worldCollider.bounds.extents.x*0.5f*direction;
					this.transform.position = this.workspaceVector;

					// Mark wall hit delay
					wallHitDelay = true;
				}

				if(wallHitDelay){
					// Attempting wallJump from the air

					// Reset doubleJump
					this.doubleJumped = false;
					this.bouncyPadDoubleJumped = false;
					
					// Reset wall jump hit delay
					this.lastWallHitTime = 0;

					this.workspaceVector = this.rigidbody.velocity;
					this.workspaceVector.y = 0;
					this.rigidbody.velocity = this.workspaceVector;
					this.rigidbody.velocity += Vector3.Scale(wallJumpForce, transform.right + transform.up);
					this.rigidbody.drag = 0;
					this.currentStyle = MovementStyle.Normal;

					// Set jump state
					SetState(State.Jump);
				}else if(!this.doubleJumped && secondJumpDelay){
					// Attempting double jump
					Vector3 force = Vector3.Scale(doubleJumpForce, transform.right + transform.up);
					this.doubleJumped = true;
					this.bouncyPadDoubleJumped = false;
					
					this.workspaceVector = this.rigidbody.velocity;
					this.workspaceVector.y = 0;
					this.rigidbody.velocity = this.workspaceVector;
					this.rigidbody.velocity += force;
				}else if(this.currentState == State.Fall && lastGroundedTime > 0 && (Time.time - lastGroundedTime) < this.doubleJumpActivationDelay){
					// Attempting to jump shortly after leaving the ground
					SetState(State.Jump);
					rigidbody.velocity += Vector3.Scale(jumpForce, transform.right + transform.up);
				}
			}
		}

		// The slide is locked out while airborne for bouncyPadSlideDelay seconds after a bouncy
		// pad.
		bool bouncyPadSlideLock = !this.touchingGround && Time.time - this.lastBouncyPadTime < this.bouncyPadSlideDelay;
		// Ignore slide button for wall slide, disallow attacks with slide
		bool attackWindow = this.currentStyle != MovementStyle.WallSlide && this.inventory.AttackAllowed;
		bool slideWindow = !bouncyPadSlideLock;
		
		// A slide pressed within jumpToSlideActivationDelay of the last ground contact is ignored,
		// so a jump followed by a quick slide press does not cancel the jump.
		if(this.currentState == State.Jump && this.lastGroundedTime > 0 && (Time.time - this.lastGroundedTime) < this.jumpToSlideActivationDelay){
			// Attempting to jump then slide
			slideWindow = false;
		}

		// Holding the slide button counts as a new trigger only after it has been released once
		// since the last slide began. That lets a held button start the next slide on landing
		// without repeating every frame.
		bool slideTriggered = input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Slide)) || (input.GetPressed(Constants.ActionToKey(Constants.ActionKeyMap.Slide)) && this.slideTriggerReset);
		if(!input.GetPressed(Constants.ActionToKey(Constants.ActionKeyMap.Slide))){
			this.slideTriggerReset = true;
		}

		if(this.inventory.SlideAllowed && this.currentState != State.Slide && this.currentState != State.WallSlide && slideTriggered && slideWindow){
			// Attempting slide when allowed
			this.slideTriggerReset = false;
			SetAttack(AttackType.None);
			SetState(State.Slide);
		}else if(this.inventory.ShieldAllowed && CheckAttack(Constants.ActionToKey(Constants.ActionKeyMap.ShieldUp), AttackType.ShieldUp)){
			// Attempting shield
		}else if(attackWindow){
			// Only sword allowed
			CheckAttack(Constants.ActionToKey(Constants.ActionKeyMap.Sword), AttackType.Sword);
		}

		// A sword swing is cancelled in wall slide or when attacks are not allowed. A raised
		// shield is left up.
		if(!attackWindow && this.currentAttack == AttackType.Sword){
			// Stop the sword attack is in bounce part, lockout any attacks (shield overrides)
			SetAttack(AttackType.None);
		}
	}

	private enum State{
		Running,
		Jump,
		Fall,
		WallSlide,
		Slide,
		DieAir,
		DieGround,
		DiePit,
		TimeOver,
		DieRain,
		RestartWait,
	}

	/// <summary>
	/// Check attack button.
	/// </summary>
	private bool CheckAttack(InputManager.KeyType key, AttackType attack){
		InputManager input = Singleton<InputManager>.Instance;
		bool buttonQueuing = false;

		if(input.GetPressed(key)){
			// Attempting shield input
			if(input.GetTriggered(key)){
				// Pressed shield button
				if(this.lowCeiling){
					// Can not attack, ceiling is too low
					QueueAttack(attack);
				}else{
					// Attacking from a slide stands the player up first.
					if(this.currentState == State.Slide){
						// Attacking from slide
						SetState(State.Running);
					}

					// Shield up
					SetAttack(attack);
					buttonQueuing = true;

					QueueAttack(AttackType.None);
				}
			}else if(!this.lowCeiling && this.queuedAttack == attack){
				if(this.currentState == State.Slide){
					// Attacking from slide
					SetState(State.Running);
				}

				//Queued shield
				SetAttack(attack);
				buttonQueuing = true;

				QueueAttack(AttackType.None);
			}
		}

		return buttonQueuing;
	}

	/// <summary>
	/// Determine initial state when state is set.
	/// </summary>
	private void SetState(State newState){
		// Does nothing if the new state is current
		if(newState == this.currentState){
			return;
		}

		// Determine exit state behavior
		if(this.currentState == State.Slide){
			// Exiting slide state
			CopyCollider(this.normalCollider, this.worldCollider);
			this.lowCeiling = false;
		}

		// Apply general behaviors before entering the states
		this.rigidbody.drag = 0;

		switch(newState){
		case State.Jump:
			this.touchingGround = false;
			this.currentStyle = MovementStyle.Normal;
			break;
		case State.Fall:
			this.touchingGround = false;
			this.currentStyle = MovementStyle.Normal;
			break;
		case State.Running:
			// Set to default speed
			this.currentSpeed = this.speed;
			this.speedMagnitude = this.speed.magnitude;
			this.currentStyle = MovementStyle.Normal;
			break;
		case State.WallSlide:
			this.rigidbody.drag = wallSlideDrag;
			this.currentStyle = MovementStyle.WallSlide;

			// Slide timer shared for init
			this.timer = Time.time;
			break;
		case State.Slide:
			this.lowCeiling = false;
			CopyCollider(this.slideCollider, this.worldCollider);
			this.currentStyle = MovementStyle.Slide;

			// Slide timer shared for init
			this.timer = Time.time;
			break;
		case State.DieAir:
			this.currentStyle = MovementStyle.Death;
			this.timer = Time.time + this.airDeathTime;
			this.inventory.StopLifeCountdown();
			SetAttack(AttackType.None);
			break;
		case State.DieGround:
			this.currentStyle = MovementStyle.Death;
			this.timer = Time.time + this.groundDeathTime;
			this.inventory.StopLifeCountdown();
			SetAttack(AttackType.None);
			break;
		case State.DiePit:
			this.currentStyle = MovementStyle.Death;
			this.timer = Time.time + this.pitDeathTime;
			this.inventory.StopLifeCountdown();
			SetAttack(AttackType.None);
			break;
		case State.DieRain:
			this.currentStyle = MovementStyle.Death;
			this.timer = Time.time + this.pitDeathTime;
			this.inventory.StopLifeCountdown();
			SetAttack(AttackType.None);
			break;
		case State.TimeOver:
			this.currentStyle = MovementStyle.Death;
			this.timer = Time.time + this.pitDeathTime;
			this.inventory.StopLifeCountdown();
			SetAttack(AttackType.None);
			break;
		case State.RestartWait:
			// Just wait for input
			this.inventory.StopLifeCountdown();
			// RestartWait makes the body kinematic. StateRestartWait only clears that on a key
			// press or click.
			this.rigidbody.isKinematic = true;
			break;
		default:
			Debug.LogError("Unknown player state reached! " + newState);
			break;
		}

		this.currentState = newState;
	}

	/// <summary>
	/// Determine initial state when state is set.
	/// </summary>
	private void SetAttack(AttackType newAttack){
		// Does nothing if the new state is current
		if(newAttack == this.currentAttack){
			return;
		}

		// Deactivate all distinct volumes
		this.shieldUpVolume.SetActive(false);
		this.swordVolume.SetActive(false);

		switch(newAttack){
		case AttackType.None:
			this.currentSpeed = this.speed;
			this.speedMagnitude = this.speed.magnitude;
			break;
		case AttackType.ShieldUp:
			this.shieldUpVolume.SetActive(true);
			this.currentSpeed = this.speed;
			// The shield and sword keep the full speed vector but scale speedMagnitude, which is
			// what RunOnGround applies on the ground.
			this.speedMagnitude = this.speed.magnitude*this.shieldSpeedMultiplier;
			break;
		case AttackType.Sword:
			this.swordVolume.SetActive(true);
			this.currentSpeed = this.speed;
			this.speedMagnitude = this.speed.magnitude*this.swordSpeedMultiplier;

			this.attackDuration = this.swordDuration;

			break;
		}

		this.currentAttack = newAttack;
		this.attackStartTime = Time.time;
	}

	/// <summary>
	/// Queues an attack (waits for player to finish their current one.
	/// </summary>
	private void QueueAttack(AttackType attack){
		this.queuedAttack = attack;
	}

	/// <summary>
	/// Running on the ground.
	/// </summary>
	private void RunOnGround(){
		this.movementDirection = transform.right;
		
		int layerMask = Constants.MakeLayerMask(
			Constants.Layers.SolidToPlayer, 
			Constants.Layers.SolidToPlayerOnly, 
			Constants.Layers.SolidToPlayerTriggerTouch,
			Constants.Layers.Breakable);

		RaycastHit hitSurface;
		
		Vector3 newVelocity;
		Vector3 desiredDirection;

		// Determine new movement direction tangent to surface
		newVelocity = Vector3.Scale(this.currentSpeed, this.movementDirection);
		desiredDirection = newVelocity;
		desiredDirection.Normalize();

		// Search for a floor
		Vector3 downward = -transform.up;
		if(FindGround(downward, out hitSurface, layerMask)){
			// Get the direction the player is running based on the surface normal
			Vector3 norm = hitSurface.normal;
			// OrthoNormalize leaves the normal unit length and turns the run direction into a unit
			// vector tangent to the surface. Multiplying by speedMagnitude then sets the speed
			// along slopes, and a shield or sword multiplier lowers it.
			Vector3.OrthoNormalize(ref norm, ref newVelocity);

			rigidbody.velocity = newVelocity*this.speedMagnitude;
			this.touchingGround = true;

			// Mark when player is on the ground
			this.lastGroundedTime = Time.time;
			// Ground contact gives back the double jump and the bouncy pad jump, and closes any
			// wall jump window.
			this.doubleJumped = false;
			this.bouncyPadDoubleJumped = false;
			this.lastWallHitTime = 0;
		}else{
			// Couldn't find a floor, run in the air, don't change velocity
			this.touchingGround = false;
		}
	}

	/// <summary>
	/// Turns the player around on wall contact and stops their movement
	/// </summary>
	private void HitWall(){
		// Turning 180 degrees about up flips transform.right, which reverses the running direction
		// for RunOnGround.
		transform.RotateAround(transform.position, transform.up, 180);
		this.lastWallHitTime = Time.time;

		// Stop player movement
		this.workspaceVector = rigidbody.velocity;
		this.workspaceVector.x = 0;
		this.workspaceVector.y = 0;
		rigidbody.velocity = this.workspaceVector;
		
		// Hitting a wall in the air starts a wall slide. On the ground the player only turns.
		if(!this.touchingGround){
			SetState(State.WallSlide);
		}
	}

	/// <summary>
	/// Snaps to the wall the player hit
	/// </summary>
	private void SnapToWall(RaycastHit hitSurface){
		this.workspaceVector = transform.position;
		float direction = Mathf.Sign(transform.position.x - hitSurface.point.x);
		// The player is set just outside the wall by the collider extent plus a 0.01 margin, on
		// the side they came from.
		this.workspaceVector.x = hitSurface.point.x + (this.worldCollider.bounds.extents.x + 0.01f)*direction;
		transform.position = this.workspaceVector;
	}

	/// <summary>
	/// Checks for walls to interact with based on player state
	/// </summary>
	private void WatchForWalls(bool inAir){
		RaycastHit hitSurface;
		Vector3 direction = transform.right;
		
		if(FindWall(direction, out hitSurface, this.wallSearchDistance, inAir)){
			HitWall();
			SnapToWall(hitSurface);
			
			Debug.DrawLine(hitSurface.point, hitSurface.point + hitSurface.normal, Color.red);
		}
	}

	private void SnapToGround(RaycastHit hitSurface){
		float bottomOffset = this.worldCollider.bounds.extents.y;
		
		// Snap to surface
		workspaceVector = transform.position;

		// Offset bottom
		workspaceVector.y = hitSurface.point.y + bottomOffset - this.worldCollider.center.y;
		transform.position = workspaceVector;
	}

	/// <summary>
	/// Checks for landing based on player state
	/// </summary>
	private void WatchForLanding(){
		int layerMask = Constants.MakeLayerMask(
			Constants.Layers.SolidToPlayer, 
			Constants.Layers.SolidToPlayerOnly, 
			Constants.Layers.SolidToPlayerTriggerTouch,
			Constants.Layers.Breakable);

		// During jump state and fall state, watch for the player to land on the ground
		RaycastHit hitSurface;

		// Check for ground below
		Vector3 downward = -transform.up;
		bool foundGround = FindGround(downward, out hitSurface, layerMask);
		
		if(foundGround){
			// Snap to the ground, set ground to touched
			touchingGround = true;
			this.lastGroundedTime = Time.time;
			
			SnapToGround(hitSurface);
			
			// Kill velocity
			workspaceVector = rigidbody.velocity;
			workspaceVector.y = 0;
			rigidbody.velocity = workspaceVector;
		}
	}

	/// <summary>
	/// Clamps falling velocity based on player state
	/// </summary>
	private void ClampFallingVelocity(){
		if(rigidbody.velocity.y < 0){
			workspaceVector = rigidbody.velocity;
			
			if(this.currentStyle == MovementStyle.WallSlide){
				workspaceVector.y = Mathf.Max(workspaceVector.y, -this.maxWallSlideSpeed);
			}else{
				workspaceVector.y = Mathf.Max(workspaceVector.y, -this.maxFallSpeed);
			}
			
			rigidbody.velocity = workspaceVector;
		}
	}

	/// <summary>
	/// Running state.
	/// </summary>
	private void StateRunning(){
		RunOnGround();
		WatchForWalls(false);

		if(!touchingGround){
			SetState(State.Fall);
		}
	}
	
	/// <summary>
	/// Jump state.
	/// </summary>
	private void StateJump(){
		WatchForWalls(true);

		// Check for in air to start falling
		if(this.currentState == State.Jump){
			// The small threshold moves the player to Fall at the apex, even if vertical velocity
			// is only near zero.
			if(rigidbody.velocity.y < 0.001f){
				SetState(State.Fall);
			}
		}
	}
	
	/// <summary>
	/// Fall state.
	/// </summary>
	private void StateFall(){
		WatchForWalls(true);
		WatchForLanding();

		if(touchingGround){
			RunOnGround();
			SetState(State.Running);
		}else{
			ClampFallingVelocity();
		}
	}
	
	/// <summary>
	/// Wall slide state.
	/// </summary>
	private void StateWallSlide(){
		// For wallJumpStickTime seconds after the slide starts (SetState stamps timer), velocity
		// is held at zero so the player sticks before drag and gravity take over.
		if(Time.time < this.timer + wallJumpStickTime){
			rigidbody.velocity = Vector3.zero;
		}else{
			WatchForLanding();

			if(touchingGround){
				RunOnGround();
				SetState(State.Running);
			}else{
				WatchForWalls(false);

				// Check for wall in opposite direction if still in freefall
				if(this.rigidbody.drag > 0){
					RaycastHit hitSurface;
					Vector3 direction = transform.right;

					float distance = this.wallSearchDistance*1.5f;

					// HitWall has already turned the player, so the wall that was slid on now lies
					// behind, along -transform.right. The search reaches 1.5 times the normal
					// distance so small gaps do not end the slide.
					if(!FindWall(-direction, out hitSurface, distance, false)){
						// Post wall slide, store last wall hit time for 
						// potentail wall jumps - times are intentional
						this.lastWallHitTime = (Time.time - this.wallJumpActivationWindow) + this.wallJumpFromFallWindow;
						this.currentStyle = MovementStyle.Normal;

						Debug.DrawLine(transform.position, transform.position + -direction*distance, Color.green);
						SetState(State.Fall);
					}else{
						// Keep the hit time open if still in wall slide
						this.lastWallHitTime = Time.time;

						Debug.DrawLine(hitSurface.point, hitSurface.point + hitSurface.normal, Color.red);
					}
				}

				ClampFallingVelocity();
			}
		}
	}

	private bool CheckForLowCeiling(){
		int layerMask = Constants.MakeLayerMask(
			Constants.Layers.SolidToPlayer, 
			Constants.Layers.SolidToPlayerOnly, 
			Constants.Layers.SolidToPlayerTriggerTouch,
			Constants.Layers.RaycastOnly,
			Constants.Layers.BlockSlideOnly,
			Constants.Layers.Breakable);

		// Look for a ground on top
		Vector3 direction = transform.up;
		RaycastHit hitSurface;
		
		bool hitOverhead = false;
		// This layer mask also has RaycastOnly and BlockSlideOnly, so those layers can keep a
		// slide going without blocking ground or wall searches.
		if(Physics.Raycast(transform.position, direction, out hitSurface, this.slideCeilingSearchDistance, layerMask)){
			// Only react to walls that are facing parallel with player up direction
			if(Vector3.Dot(direction, hitSurface.normal) < -0.9f){
				hitOverhead = true;
			}
		}

		return hitOverhead;
	}

	/// <summary>
	/// Slide state.
	/// </summary>
	private void StateSlide(){
		// An airborne slide keeps going until landing. Landing while still clear overhead restarts
		// the slide timer, so minSlideTime counts from the touchdown.
		if(!touchingGround){
			WatchForLanding();
			WatchForWalls(true);

			if(CheckForLowCeiling()){
				// Do nothing to the state
			}else{
				// No overhead, player not 'in' the floor and stand up
				// unless they are airborn - then they can slide forever
				this.lowCeiling = false;
				if(touchingGround && this.currentState == State.Slide){
					// Landing, reset timer
					this.timer = Time.time;
				}
			}
		}

		if(touchingGround){
			RunOnGround();
			WatchForWalls(false);

			// Check for button release
			if(Time.time - this.timer > this.minSlideTime){
				bool hitOverhead = CheckForLowCeiling();
				bool slidePressed = Singleton<InputManager>.Instance.GetPressed(Constants.ActionToKey(Constants.ActionKeyMap.Slide));

				// Once minSlideTime has passed, a ceiling overhead keeps the player rolling.
				// Standing up needs both a clear ceiling and a released slide button.
				if(!lowCeiling && hitOverhead){
					// Hit ceiling, stay rolling
					lowCeiling = true;
				}else if(lowCeiling && !hitOverhead && slidePressed){
					lowCeiling = false;
				}else if(!slidePressed){
					// Standing up only allowed if there is no collision overhead and the button has been released
					if(lowCeiling && !hitOverhead){
						SetState(State.Running);
					}else if(!lowCeiling && !hitOverhead){
						SetState(State.Running);
					}
				}
			}
		}
	}

	/// <summary>
	/// Die air state.
	/// </summary>
	private void StateDieAir(){
		touchingGround = false;

		// Check for in air to start falling
		if(rigidbody.velocity.y < 0.001f){
			// Check for floor
			int layerMask = Constants.MakeLayerMask(
				Constants.Layers.SolidToPlayer, 
				Constants.Layers.SolidToPlayerOnly, 
				Constants.Layers.SolidToPlayerTriggerTouch,
				Constants.Layers.Breakable);
			
			// During jump state and fall state, watch for the player to land on the ground
			RaycastHit hitSurface;
			
			// Check for ground below
			Vector3 downward = -transform.up;
			bool foundGround = FindGround(downward, out hitSurface, layerMask);
			
			if(foundGround){
				// Found a floor before hitting the bottom limit - snap to it
				if(transform.position.y - hitSurface.point.y <= this.worldCollider.bounds.extents.y){
					touchingGround = true;
					this.lastGroundedTime = Time.time;
					
					SnapToGround(hitSurface);
					
					// Kill velocity
					rigidbody.velocity = Vector3.zero;
					
					// State but not set the killing timer like a normal InputDie
					SetState(State.DieGround);
				}
			}
		}
		
		if(Time.time > this.timer){
			Die();
		}
	}
	
	/// <summary>
	/// Die pit state.
	/// </summary>
	private void StateDiePit(){
		// Stop player physics
		this.rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		
		// Wait
		if(Time.time > this.timer){
			Die();
		}
	}

	/// <summary>
	/// Die rain state.
	/// </summary>
	private void StateDieRain(){
		// Stop player physics
		this.rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;

		// Wait
		if(Time.time > this.timer){
			Die();
		}
	}

	/// <summary>
	/// Time over state.
	/// </summary>
	private void StateTimeOver(){
		// Stop player physics
		this.rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		
		// Wait
		if(Time.time > this.timer){
			Die();
		}
	}

	/// <summary>
	/// Die ground state.
	/// </summary>
	private void StateDieGround(){
		// Wait
		if(Time.time > timer){
			Die();
		}
	}
	
	/// <summary>
	/// Restart wait state.
	/// </summary>
	private void StateRestartWait(){
		// Wait for a keypress
		if(Singleton<TouchInput>.Instance.ClickTriggered() || Singleton<InputManager>.Instance.AnyKeyPressed()){
			this.inventory.BeginLifeCountdown();
			rigidbody.isKinematic = false;
			SetState(State.Running);
		}else{
			this.inventory.StopLifeCountdown();
		}
	}

	/// <summary>
	/// Manages player state
	/// </summary>
	private void UpdateState(){
		// Manage player state / end states
		switch(this.currentState){
		case State.Running: // On ground
			StateRunning();
			break;
		case State.Jump: // Moving upwards in air powered by the player
			StateJump();
			break;
		case State.Fall: // Falling after the jump or in freefall midaction
			StateFall();
			break;
		case State.Slide: // Triggered slide button
			StateSlide();
			break;
		case State.WallSlide:
			StateWallSlide();
			break;

		// Dying states ////////////////////////////////////////////////////////////////////////////
		case State.DieAir:
			StateDieAir();
			break;
		case State.DieGround:
			StateDieGround();
			break;
		case State.DiePit:
			StateDiePit();
			break;
		case State.DieRain:
			StateDieRain();
			break;
		case State.TimeOver:
			StateTimeOver();
			break;

		// Restart/start states ////////////////////////////////////////////////////////////////////
		case State.RestartWait:
			StateRestartWait();
			break;
		}
	}

	/// <summary>
	/// Manages player attack state. Mostly timers.
	/// </summary>
	private void UpdateAttack(){
		InputManager input = Singleton<InputManager>.Instance;

		switch(this.currentAttack){
		case AttackType.ShieldUp:
			// Shield has a fail safe for it's active time, check input before the time is over
			if(!input.GetPressed(Constants.ActionToKey(Constants.ActionKeyMap.ShieldUp))){
				// Attempting to deactivate shield (this is the only validation step).
				// Shield deactivate has a time fail safe to give the illusion of input validation
				if(Time.time - this.attackStartTime > this.shieldDuration){
					SetAttack(AttackType.None);
				}
			}
			break;
		case AttackType.Sword:
			// Coliliders are queried to test attack, simply wait for the time to elapse
			if((this.attackStartTime + this.attackDuration) < Time.time){
				SetAttack(AttackType.None);
			}
			break;
		}
	}

	/// <summary>
	/// Gets the ground.
	/// </summary>
	/// <returns><c>true</c>, if ground was found, <c>false</c> otherwise.</returns>
	private bool FindGround(Vector3 downDirection, out RaycastHit hitSurface, int layerMask){
		RaycastHit hitSurfaceBack;
		
		// backOffset is negative, so this ray starts slightly behind the player's centre. The
		// front ray starts frontOffset ahead of it.
		Vector3 origin = transform.position + transform.right*this.backOffset;
		bool rayHitBack = Physics.Raycast(origin, downDirection, out hitSurfaceBack, this.groundSearchDistance, layerMask);

		Debug.DrawLine(origin, origin + downDirection*this.groundSearchDistance, rayHitBack ? Color.red : Color.blue);
		
		RaycastHit hitSurfaceFront;
		
		Vector3 originFront = transform.position + transform.right*this.frontOffset;
		bool rayHitFront = Physics.Raycast(originFront, downDirection, out hitSurfaceFront, this.groundSearchDistance, layerMask);
		
		Debug.DrawLine(originFront, originFront + downDirection*this.groundSearchDistance, rayHitFront ? Color.red : Color.blue);
		
		bool found = false;
		
		// Determine final hitsurface for raycast results
		hitSurface = hitSurfaceBack;
		// The normals are read even when a ray missed. The rayHit flags are checked first, so a
		// missed ray's default hit never decides the result.
		float backNorm = Vector3.Dot(hitSurfaceBack.normal, downDirection);
		float frontNorm = Vector3.Dot(hitSurfaceFront.normal, downDirection);

		// Check to see that the hit normals are pointed downward
		if(rayHitBack && rayHitFront && backNorm < -0.5f && frontNorm < -0.5f){
			// Both ray casts hit the floor
			if(hitSurfaceFront.point.y > hitSurfaceBack.point.y){
				// Front of the floor is higher on a ramp, run to this surface
				hitSurface = hitSurfaceFront;
			}else{
				// Back of the floor is higher on a ramp
				hitSurface = hitSurfaceBack;
			}
			
			found = true;
		}else if(rayHitBack && backNorm < -0.5f){
			// Back ray casts hit the floor
			found = true;
			hitSurface = hitSurfaceBack;
		}else if(rayHitFront && frontNorm < -0.5f){
			// Front ray casts hit the floor
			found = true;
			hitSurface = hitSurfaceFront;
		}
		
		return found;
	}
	
	/// <summary>
	/// Gets the wall on the right side of the player
	/// </summary>
	/// <returns><c>true</c>, if wall was found, <c>false</c> otherwise.</returns>
	private bool FindWall(Vector3 direction, out RaycastHit hitSurface, float distance, bool enforceMinSize){
		bool hitFound = false;
		bool hitBottom = false;
		
		int layerMask = Constants.MakeLayerMask(
			Constants.Layers.SolidToPlayer, 
			Constants.Layers.SolidToPlayerOnly, 
			Constants.Layers.SolidToPlayerTriggerTouch,
			Constants.Layers.Breakable);
		
		// Raycast from player, bottom and 0.5 up
		this.workspaceVector = this.worldCollider.transform.position;
		this.workspaceVector.y += this.worldCollider.center.y;
		this.workspaceVector.y += this.wallMinimumSize/2f;
		if(Physics.Raycast(this.workspaceVector, direction, out hitSurface, distance, layerMask)){
			// Only surfaces facing nearly straight back at the ray count as a wall (dot below
			// -0.9, within about 25 degrees). Slopes and floors are ignored.
			hitFound = Vector3.Dot(direction, hitSurface.normal) < -0.9f;
		}
		
		// Only check below if above is found and enforcement is being done
		if(hitFound || !enforceMinSize){
			// Raycast from player, bottom and 0.5 down
			this.workspaceVector = this.worldCollider.transform.position;
			this.workspaceVector.y -= this.wallMinimumSize/2f;
			RaycastHit hitSurfaceBottom;
			if(Physics.Raycast(this.workspaceVector, direction, out hitSurfaceBottom, distance, layerMask)){
				hitBottom = Vector3.Dot(direction, hitSurfaceBottom.normal) < -0.9f;
				if(hitBottom){
					hitSurface = hitSurfaceBottom;
				}
			}
		}

		// Enforce wall size on requests
		bool wallFound = enforceMinSize ? (hitFound && hitBottom) : (hitFound || hitBottom);

		return wallFound;
	}

	/// <summary>
	/// Copies the collider.
	/// </summary>
	private void CopyCollider(CapsuleCollider source, CapsuleCollider dest){
		dest.transform.position =  source.transform.position;
		dest.transform.rotation = source.transform.rotation;
		dest.transform.localScale = source.transform.localScale;
		dest.center = source.center;
		dest.height = source.height;
		dest.direction = source.direction;
		dest.radius = source.radius;
	}

	/// <summary>
	/// Anchors the player to the floor.
	/// </summary>
	private void AnchorToFloor(){
		int layerMask = Constants.MakeLayerMask(
			Constants.Layers.SolidToPlayer, 
			Constants.Layers.SolidToPlayerOnly, 
			Constants.Layers.SolidToPlayerTriggerTouch,
			Constants.Layers.Breakable);
		
		RaycastHit hitSurface;
		// The floor is searched at most 10 units down. Without a hit the position is unchanged.
		if(Physics.Raycast(transform.position, -transform.up, out hitSurface, 10f, layerMask)){
			Vector3 p = transform.position;
			// This sets the transform at the hit point plus half the collider height, without the
			// centre offset that SnapToGround uses.
			p.y = hitSurface.point.y + this.worldCollider.bounds.extents.y;
			transform.position = p;
		}
	}

	/// <summary>
	/// Stores level state, saving the checkpoint
	/// </summary>
	public override void SaveState(){
		// Save player state for later
		this.checkpointSpeed = this.speed;
		this.checkpointSpeedType = this.currentSpeedType;
		this.checkpointWallJumpForce = this.wallJumpForce;
	}

	/// <summary>
	/// Restores the level, used at checkpoints
	/// </summary>
	public override void RestoreState(){
		// Restore player state
		this.speed = this.checkpointSpeed;
		this.currentSpeedType = this.checkpointSpeedType;
		this.wallJumpForce = this.checkpointWallJumpForce;

		// Reset player state
		Reset();
		
		AnchorToFloor();
		
		// Notify the HUD of the restart
		Singleton<HUDManager>.Instance.Restart();

		// RestartWait holds the player kinematic until a key or click, and AnchorToFloor has
		// already placed the player before that.
		SetState(State.RestartWait);
	}

	[SerializeField]
	public Vector3 speed;
	
	[SerializeField]
	public float wallMinimumSize;

	public float speedUpMultiplier = 2;

	public float groundSearchDistance = 1.8f;
	public float wallSearchDistance = 1f;
	public float wallJumpSearchDistance = 1.5f;

	public float frontOffset = 0.5f;
	private float backOffset = -0.125f;

	public Vector3 jumpForce;
	public Vector3 doubleJumpForce;
	public Vector3 doubleJumpFromBouncyPadForce;
	public Vector3 wallJumpForce;
	public float wallJumpStickTime;
	public Vector3 bouncyPadForce;

	public GameObject shieldUpVolume;
	public GameObject swordVolume;

	public CapsuleCollider normalCollider;
	public CapsuleCollider slideCollider;
	public CapsuleCollider worldCollider;
	public float shieldDuration;
	public float swordDuration = 1.5f;
	
	public float swordSpeedMultiplier = 1f;
	public float shieldSpeedMultiplier = 1f;
	
	/// <summary>
	/// How long the player must remain on the wall to allow 
	/// a wall jump attempt after falling off from slide.
	/// </summary>
	public float wallJumpFromFallWindow;
	public float wallJumpActivationWindow = 0.5f;
	public float slideCeilingSearchDistance = 1f;

	public float doubleJumpActivationDelay = 0.05f;
	public float jumpToSlideActivationDelay = 0.1f;

	public float bouncyPadActivationDelay = 0.5f;
	public float bouncyPadJumpDelay = 0.5f;
	public float bouncyPadSlideDelay = 0.5f;
	public float bouncyPadWidth = 2f;

	/// <summary>
	/// The wall slide drag.
	/// </summary>
	public float wallSlideDrag;

	/// <summary>
	/// The max fall speed.
	/// </summary>
	public float maxFallSpeed;

	/// <summary>
	/// The max wall slide speed.
	/// </summary>
	public float maxWallSlideSpeed;

	/// <summary>
	/// The min time a slide will continue for.
	/// </summary>
	public float minSlideTime;

	/// <summary>
	/// The time until a ground death progresses to level restart
	/// </summary>
	public float groundDeathTime;

	/// <summary>
	/// The time until an air death progresses to level restart
	/// </summary>
	public float airDeathTime;

	/// <summary>
	/// The knockback velocity applied whenever a player takes damage.
	/// </summary>
	public Vector3 knockbackVelocity;

	/// <summary>
	/// The time until an pit death progresses to level restart
	/// </summary>
	public float pitDeathTime;

	private bool firstFrame = true;

	private bool slideTriggerReset = true;
	
	/// <summary>
	/// Used for some scenes to lock the player in place
	/// </summary>
	public bool runInPlace;

	private bool touchingGround;
	private float lastGroundedTime;
	private float speedMagnitude;
	private Vector3 currentSpeed;
	private Vector3 movementDirection;
	private Vector3 lastDown;
	private bool doubleJumped;

	private bool frozen;

	private float lastWallHitTime;

	private bool lowCeiling;

	private float attackDuration;

	private float lastBouncyPadTime;

	private bool lastDoubleJumpWasBouncyDoubleJump;
	private bool bouncyPadDoubleJumped;

	private State currentState;

	private MovementStyle currentStyle;
	private SpeedType currentSpeedType;
	private AttackType currentAttack;
	private float attackStartTime;
	private float timer;

	private AttackType queuedAttack;

	private KnightInventory inventory;

	private Vector3 workspaceVector;

	private Vector3 deathPosition;
	private HitRecord.HitType deathHitType;

	public bool invincibleDebug;

	private bool levelIsOver;
	private bool levelResetPending;

	private bool inSmallMode;
	private float smallTimer;

	private List<TakeHitDelegate> takeHitDelegates = new List<TakeHitDelegate>();

	private bool trackObjectivesAvailable;

	public delegate bool TakeHitDelegate(HitRecord.HitType hitType);

	// Save/Restore checkpoint state /////////////////////////////////////////////////////////////////////////////////
	private Vector3 checkpointSpeed;
	private Vector3 checkpointWallJumpForce;
	private SpeedType checkpointSpeedType;
}
