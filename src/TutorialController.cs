/*
 * Runs a one-time gameplay tutorial popup for a chosen ability, then returns control to the
 * player. Once Activate runs, it checks whether the player's current state suits the topic and, if
 * so, starts the Show coroutine. Show marks the tutorial as on, shows the HUD popup, and winds
 * time down to zero while pushing the camera forward. After minimumDisplayTime it grants the
 * ability and waits for the close input. It then restores time, queues the close key for Update to
 * replay as Triggered then Released, and pulls the camera back. SaveState and RestoreState carry
 * the triggered flag across checkpoints.
 */
using UnityEngine;
using System.Collections;


public class TutorialController : CheckpointBehavior
{
	
	public enum Topic{ Jump, Sword, Slide, Shield, DoubleJump, WallJump, Windup }

	/// <summary>
	/// Both times are in real seconds, measured with realtimeSinceStartup, because time scale
	/// reaches zero during the popup.
	/// </summary>
	private const float ZOOM_IN_TIME=1.0f;
	private const float ZOOM_OUT_TIME=0.15f;
	
	public Topic popupTopic;
	public Transform snapPosition;
	public bool snapToFloor=true;
	
	/// <summary>
	/// Distance the camera moves along its own forward vector while the popup is open.
	/// </summary>
	public float cameraRollInDistance;
	
	/// <summary>
	/// Real seconds before the ability is granted and closing is allowed, even if the player
	/// presses at once.
	/// </summary>
	public float minimumDisplayTime;
	
	private KnightMotion playerMotion;
	private KnightInventory playerInventory;
	private Constants.ActionKeyMap closeAction;
	
	
	private GameObject gameCamera;
	
	private bool buttonPending;
	private bool releasePending;
	
	
	/// <summary>
	/// Set on the first Activate whether or not the popup shows, so a skipped tutorial is not
	/// retried until RestoreState.
	/// </summary>
	private bool triggered;
	private bool checkpointCompleted;
	/// <summary>
	/// Lets AllowMoveInput run only once, even though Show calls it every frame after
	/// minimumDisplayTime.
	/// </summary>
	private bool movementRestored;
	
	void Start()
	{
		buttonPending=false;
		triggered=false;
		movementRestored=false;
		
		GameObject playerObj=GameObject.FindWithTag("Player");
		playerMotion = playerObj.GetComponent<KnightMotion>();
		playerInventory = playerObj.GetComponent<KnightInventory>();
		
		gameCamera=Camera.main.gameObject;
		
		
		// DoubleJump and WallJump close on the Jump key, and Windup closes on Menu_Back, which
		// also enables any-key or touch closing in Show.
		switch(popupTopic){
		case Topic.Jump:
			closeAction=Constants.ActionKeyMap.Jump;
			break;
		case Topic.Sword:
			closeAction=Constants.ActionKeyMap.Sword;
			break;
		case Topic.Slide:
			closeAction=Constants.ActionKeyMap.Slide;
			break;
		case Topic.Shield:
			closeAction=Constants.ActionKeyMap.ShieldUp;
			break;
		case Topic.DoubleJump:
			closeAction=Constants.ActionKeyMap.Jump;
			break;
		case Topic.WallJump:
			closeAction=Constants.ActionKeyMap.Jump;
			break;
		case Topic.Windup:
			closeAction=Constants.ActionKeyMap.Menu_Back;
			break;
		}
	}
	
	private void Activate(){
		if(!triggered){
			triggered=true;

				
			// Windup has no case here, so its popup is always shown.
			bool showPopup=true;
			
			switch(popupTopic){
			case Topic.Jump:
				// Jump shows only when grounded, and DoubleJump only when airborne without a
				// double jump used; WallJump needs a wall slide. Sword, Slide and Shield show
				// unless the player is already doing that action.
				showPopup=playerMotion.Grounded;
				break;
			case Topic.Sword:
				showPopup=(playerMotion.Attack!=KnightMotion.AttackType.Sword);
				break;
			case Topic.Slide:
				showPopup=(playerMotion.Style!=KnightMotion.MovementStyle.Slide);
				break;
			case Topic.Shield:
				showPopup=(playerMotion.Attack!=KnightMotion.AttackType.ShieldUp);
				break;
			case Topic.DoubleJump:
				showPopup=(!playerMotion.Grounded && !playerMotion.DoubleJumped);
				break;
			case Topic.WallJump:
				showPopup=(playerMotion.Style==KnightMotion.MovementStyle.WallSlide);
				break;
			}
			
			if(showPopup){
				StartCoroutine(Show());
			}


		}
		
	}
	
	private void AllowMoveInput(){
		//make sure we only do this once per tutorial
		if(!movementRestored){
			movementRestored=true;
			
			switch(popupTopic){
			case Topic.Jump:
				playerInventory.JumpAllowed=true;
				break;
			case Topic.Sword:
				playerInventory.AttackAllowed=true;
				break;
			case Topic.Slide:
				playerInventory.SlideAllowed=true;
				break;
			case Topic.Shield:
				playerInventory.ShieldAllowed=true;
				break;
			case Topic.DoubleJump:
				playerInventory.DoubleJumpAllowed=true;
				break;
			case Topic.WallJump:
				playerInventory.WallJumpAllowed=true;
				break;
			case Topic.Windup:
				break;
			}

			Singleton<HUDManager>.Instance.AbilitiesChanged(playerInventory);
			Singleton<HUDManager>.Instance.ShowTutorialButton(popupTopic);
		}
	}
	
	void Update(){
		// Release is handled before the pending press, so Triggered and Released go out on
		// separate frames. A Released event is sent only if the input manager still reports the
		// key as triggered.
		if(releasePending){
			if(Singleton<InputManager>.Instance.GetTriggered(Constants.ActionToKey(this.closeAction))){
				Singleton<InputManager>.Instance.
					KeyEvent(Constants.ActionToKey(this.closeAction),InputManager.KeyEventType.Released);
			}
			releasePending=false;
		}
		if(buttonPending){
			Singleton<InputManager>.Instance.
					KeyEvent(Constants.ActionToKey(this.closeAction),InputManager.KeyEventType.Triggered);
			buttonPending=false;
			// Makes the next Update send the matching release.
			releasePending=true;
		}
	}

	IEnumerator Show()
	{
	
		Logger.Log("Starting Tutorial...");
		GameFlowController gameFlowController=Singleton<GameFlowController>.Instance;
		gameFlowController.TutorialOn=true;
		// Waits one frame after TutorialOn is set before touching the camera or HUD.
		yield return null;
		
		
		bool allowTouchToClose=false;
		if(closeAction==Constants.ActionKeyMap.Menu_Back){
			allowTouchToClose=true; //allow close with any key or touch
		}
		
		
		Logger.Log("Showing tutorial HUD...");

		Vector3 initialCameraPosition=gameCamera.transform.position;
		// The target is fixed at activation; later camera frames interpolate between these two
		// stored points.
		Vector3 targetCameraPosition=(initialCameraPosition
		      +gameCamera.transform.forward*cameraRollInDistance);
		//disable normal camera motion
		FollowCameraScript cameraControl=gameCamera.GetComponent<FollowCameraScript>();
		cameraControl.enabled=false;
		
		Singleton<HUDManager>.Instance.ShowTutorial(popupTopic);
		
		yield return null;

		float startingTimeScale=.3f;
		Time.timeScale=startingTimeScale;

		// Start of real time for both the zoom-in and the shortened pull-back duration.
		float startTime=Time.realtimeSinceStartup;
		

		

		if(snapToFloor){
			playerMotion.SnapToPosition(snapPosition.position);
		}

		
		InputManager input=Singleton<InputManager>.Instance;
		
		Logger.Log("Waiting for zoom in to complete...");
		bool complete=false;
		while(!complete){
			yield return null;
			
			float time=Time.realtimeSinceStartup;
			float delta=time-startTime;
			float amount=delta/ZOOM_IN_TIME;
			
			
			// Worked example: at delta 0.5 s, amount is 0.5 and time scale is 0.3 − 0.15 = 0.15.
			// Each axis is eased separately toward the target.
			if(amount < 1.0f){
				//interpolate from time scale to zero
				Time.timeScale=startingTimeScale-amount*startingTimeScale;
				//pan camera
				Vector3 newPosition=gameCamera.transform.position;
				newPosition.x=Mathfx.Sinerp(initialCameraPosition.x,
				                            targetCameraPosition.x, amount);
				newPosition.y=Mathfx.Sinerp(initialCameraPosition.y,
				                            targetCameraPosition.y, amount);
				newPosition.z=Mathfx.Sinerp(initialCameraPosition.z,
				                            targetCameraPosition.z, amount);
				gameCamera.transform.position=newPosition;
			}
			else{
				// Once amount reaches 1, time stays frozen and the camera is held at the target.
				Time.timeScale=0.0f;
				gameCamera.transform.position=targetCameraPosition;
			}
			
			//zoom in briefly to show the controls
			//give the animation a sec to run even if the player was able to
			//press the button really really fast
			if(delta > minimumDisplayTime){
				Logger.Log("Allowing move input...");
				// Grants the ability once. The close test below then runs every frame until it
				// passes.
				AllowMoveInput();
				
				//wait until the user presses the tutorial close button to close the popup
				complete=(input.GetPressed(Constants.ActionToKey(closeAction))
					||(allowTouchToClose && (input.AnyKeyPressed()
					                         || Singleton<TouchInput>.Instance.ClickTriggered())));
			}
		}
		
		Logger.Log("Hiding HUD Tutorial...");
		
		//returns to normal size, but time is still zero
		Singleton<HUDManager>.Instance.HideTutorial();
		
		// Time resumes before the pull-back, which is timed on real time anyway.
		Time.timeScale=1.0f;
		
		
			
		// Only when closing needed the mapped key, that key is replayed through the InputManager
		// by Update.
		buttonPending=!allowTouchToClose; //send input via the button if we could only close with a button
		
		gameFlowController.TutorialOn=false;
		
		
		//need to "roll camera back" to desired framerate
		//also needs to be sped up if player took less than a second in the rolled in state
		Logger.Log("Pulling back...");
		
		Vector3 pullBackStartPosition=gameCamera.transform.position;
		
		float cameraAnimStartTime=Time.realtimeSinceStartup;
		float duration=ZOOM_OUT_TIME;
		// A quick close shortens the pull-back: closing 0.6 s after start gives a duration of 0.15
		// × 0.6 = 0.09 s.
		if(cameraAnimStartTime-startTime < 1.0f){
			duration=Mathf.Max(0.0f,duration*((cameraAnimStartTime-startTime)/1.0f));
		}
		while(Time.realtimeSinceStartup-cameraAnimStartTime < duration){
			yield return null;
			
			
			//pan camera back into place
			float elapsed=Time.realtimeSinceStartup-cameraAnimStartTime;
			float amount=elapsed/duration;
			Vector3 newPosition=gameCamera.transform.position;
			newPosition.x=Mathfx.Coserp(pullBackStartPosition.x,
			                            initialCameraPosition.x, amount);
			newPosition.y=Mathfx.Coserp(pullBackStartPosition.y,
			                            initialCameraPosition.y, amount);
			newPosition.z=Mathfx.Coserp(pullBackStartPosition.z,
			                            initialCameraPosition.z, amount);
			gameCamera.transform.position=newPosition;
			
			
		}
		
		// Puts the camera exactly at its start point whatever the last interpolation step reached.
		gameCamera.transform.position=initialCameraPosition;
		cameraControl.enabled=true;
		Logger.Log("Tutorial done.");
	}
	
	public override void SaveState(){
		checkpointCompleted=triggered;
	}
	
	/// <summary>
	/// Rolls back to the checkpoint's flag. The trigger collider is disabled only if the tutorial
	/// was already passed. Clearing movementRestored lets the ability be granted again.
	/// </summary>
	public override void RestoreState(){
		triggered=checkpointCompleted;
		collider.enabled=!triggered;
		movementRestored=false;
	}

		
}
