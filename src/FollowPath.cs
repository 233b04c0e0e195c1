/*
 * Slides every object in attachedObjects along the straight line from start to end, each with its
 * own direction of +1 toward end or -1 toward start. Awake sets each object's direction and snaps
 * it onto that line, then Update moves it one step per frame until it comes within one step of its
 * endpoint. There it wraps to the other endpoint, stops, or reverses, according to loopType.
 * Movement only runs while on is set and activationDelay has passed since activationStartTime.
 * SaveState and RestoreState copy the directions, the on flag, the timing and the sound flags.
 */
using UnityEngine;
using System;

public class FollowPath : CheckpointBehavior
{
	public Transform start;
	public Transform end;
	
	public float speed = 1;

	public DirectionType initialDirection = DirectionType.forward;

	public LoopType loopType;

	public float lowQualitySpeed = 0;
	
	public Transform[] attachedObjects;
	
	public float activationDelay = 0;
	
	private int[] objectDirections;
	private bool on;
	
	public bool onAtStart = true;
	
	private float activationStartTime;
	
	//Checkpoint variables
	private int[] checkpointObjectDirections;
	private bool checkpointOn;
	private float checkpointActivationStartTime;

	private bool checkpointStartSFX;
	
	//Sounds
	public AudioClip loopingSFX;
	public AudioSet startSet;
	public AudioSet endSet;
	private bool playedOneOffSFX;

	public GameObject completedPathMessageRecipient;

	public GameObject newOnStartMessageRecipient;
	public GameObject newOnFinishMessageRecipient;

	public string newStartMessage;
	public string newFinishMessage;

	private bool started;
	private bool startedCheckpoint;
	
	void Awake() 
	{
		// The checkpoint array is sized here as well, so Awake has to run before SaveState or
		// RestoreState can index it.
		objectDirections = new int[attachedObjects.Length];
		checkpointObjectDirections = new int[attachedObjects.Length];

		Vector3 lookVector = end.position - start.position;
		lookVector.Normalize();
		
		for(int i = 0; i < attachedObjects.Length; i++) 
		{
			objectDirections[i] = (int) initialDirection;
			
			Transform nextObject = attachedObjects[i];
			
			Vector3 distance = nextObject.position - start.position;
			// This projects the object onto the line through start: with start (0,0,0), end
			// (10,0,0) and an object at (3,2,0), dot is 3 and the object moves to (3,0,0). A
			// negative dot or one past end is not clamped.
			float dot = Vector3.Dot( distance, lookVector);

			nextObject.position = start.position + lookVector * dot;

		}
		
		on = onAtStart;
	}
	
	void OnDisable()
	{
		if(loopingSFX && Singleton<AudioManager>.Instance.IsLoopingPlaying(loopingSFX))
		{
			Singleton<AudioManager>.Instance.StopLooping(loopingSFX);
		}
	}
	
	void Update() 
	{
		if(!on)
			return;
		
		// activationStartTime starts at 0, so an object that is on at start waits activationDelay
		// seconds from time zero.
		if(activationStartTime + activationDelay > Time.time)
		return;

		if(newOnStartMessageRecipient && !started)
		{
			newOnStartMessageRecipient.SendMessage(newStartMessage, SendMessageOptions.DontRequireReceiver);

			started = true;
		}
		
		Vector3 lookVector = end.position - start.position;
		lookVector.Normalize();

		// A lowQualitySpeed of 0 means speed is used at every quality level.
		if(Singleton<QualityControlManager>.Instance.Quality == QualityControlManager.DeviceQuality.Normal || lowQualitySpeed == 0)
		{
			lookVector *= speed * Time.deltaTime;
		}
		else
		{
			lookVector *= lowQualitySpeed * Time.deltaTime;
		}

		// The squared step length is the arrival threshold: with speed 2 and deltaTime 0.5 the
		// step is 1 unit, so an object within 1 unit of its endpoint is treated as arrived.
		float directionSqMagnitude = lookVector.sqrMagnitude;

		for(int i = 0; i < attachedObjects.Length; i++) 
		{
			int direction = objectDirections[i];

			Transform nextObject = attachedObjects[i];

			if(nextObject)
			{
				// A direction of 1 targets end and -1 targets start.
				Vector3 endPoint = direction == 1 ? end.position : start.position;
				//Also, check the last location
				if((nextObject.position - endPoint).sqrMagnitude <= directionSqMagnitude) 
				{
					if(loopType == LoopType.loop)
					{
						// Loop mode snaps the object to the endpoint opposite its target and keeps
						// its direction.
						nextObject.position = direction == 1 ? start.position : end.position;
					}
					else
					{
						nextObject.position = endPoint;

						if(loopType == LoopType.pingpong)
						{
							// Pingpong reverses only this object's direction.
							objectDirections[i] *= -1;
						}
					}
					
					if(loopingSFX && Singleton<AudioManager>.Instance.IsLoopingPlaying(loopingSFX))
					{
						Singleton<AudioManager>.Instance.StopLooping(loopingSFX);
					}

					endSet.Play();

					if(completedPathMessageRecipient)
					{
						completedPathMessageRecipient.BroadcastMessage("SetOnOff", false, SendMessageOptions.DontRequireReceiver);
					}
					
					if(newOnFinishMessageRecipient)
					{
						newOnFinishMessageRecipient.SendMessage(newFinishMessage, SendMessageOptions.DontRequireReceiver);
					}
					//Turn off
					if(loopType == LoopType.clamp)
					{
						// Clamp switches off the whole component, so Update stops moving every
						// attached object.
						on = false;
					}
					
				}
				else
				{			 
					// Adding lookVector times the direction moves the object one step toward its
					// current endpoint.
					attachedObjects[i].position += lookVector * objectDirections[i];
					
					if(loopingSFX && !Singleton<AudioManager>.Instance.IsLoopingPlaying(loopingSFX))
					{
						Singleton<AudioManager>.Instance.PlayLooping(loopingSFX);
					}
					
					// The start sounds play only once until RestoreState puts back the saved flag.
					if(!playedOneOffSFX)
					{
						startSet.Play();
						playedOneOffSFX = true;
					}
				}
			}
		}
	}
	
	void ToggleOnOff()
	{
		if(!on) //Turning on
		{
			activationStartTime = Time.time;
		}
		on = !on;
	}
	
	void SetOnOff(bool onOff)
	{
		// The delay timer restarts only on an off-to-on change, so repeated SetOnOff(true) calls
		// don't delay movement again.
		if(!on && onOff) //Turning on
		{
			activationStartTime = Time.time;
		}
		on = onOff;
	}
	
	#region Positioning
	public enum DirectionType
	{
		forward = 1,
		backward = -1
	}
	
	public enum LoopType
	{
		clamp = 0, //Move forward once and stop
		loop = 1, //Move forward once then SNAP position to beginning
		pingpong = 2 //Move forward once then direction for that object flips
	}
	#endregion
	
	#region CheckpointInterface
	
	public override void SaveState()
	{
		for(int i = 0; i < objectDirections.Length; i++)
		{
			checkpointObjectDirections[i] = objectDirections[i];
		}

		checkpointOn = on;
		
		startedCheckpoint = started;

		checkpointStartSFX = playedOneOffSFX;
		checkpointActivationStartTime = activationStartTime;
	}
	
	public override void RestoreState()
	{
		for(int i = 0; i < objectDirections.Length; i++)
		{
			objectDirections[i] = checkpointObjectDirections[i];
		}

		started = startedCheckpoint;

		on = checkpointOn;

		activationStartTime = checkpointActivationStartTime;

		playedOneOffSFX = checkpointStartSFX;

		// The looping sound is stopped here; Update starts it again when an object next moves.
		if(loopingSFX && Singleton<AudioManager>.Instance.IsLoopingPlaying(loopingSFX))
		{
			Singleton<AudioManager>.Instance.StopLooping(loopingSFX);
		}
	}
	
	#endregion
}
