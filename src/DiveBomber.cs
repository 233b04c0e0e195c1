/*
 * Enemy that waits until the player is closer than attackDistance horizontally and above zero but
 * under verticalTriggerDistance below it. It then makes its rigidbody non-kinematic and launches
 * it using diveSpeed's y component. Checkpoint save and restore keep the state and, while
 * attacking, the velocity.
 */
using UnityEngine;

public class DiveBomber : CheckpointBehavior
{
    private enum State
    {
        Idle,
        Attack
    }

    private GameObject target;

    public float verticalTriggerDistance = 20.0f;
    public float attackDistance = 0.0f;
    public Vector3 diveSpeed;

    private State state = State.Idle;
    private State checkpointState;
    private Vector3 checkpointVelocity;

	void Start () 
    {
        state = State.Idle;
        target = GameObject.FindWithTag("Player");
	}

	void Update () 
    {
        if (state == State.Idle)
        {
            float xDistance = Mathf.Abs(target.transform.position.x - transform.position.x);
            float yDistance = transform.position.y - target.transform.position.y;

            if (xDistance < attackDistance && yDistance < verticalTriggerDistance && yDistance > 0)
            {
                if (transform.position.y > target.transform.position.y)
                {
                    rigidbody.isKinematic = false;
                    // Scaling by Vector3.up keeps only diveSpeed.y, so any x and z speed is
                    // dropped; a negative y sends it downward.
                    rigidbody.velocity = Vector3.Scale(Vector3.up, diveSpeed);
                    state = State.Attack;
                }
            }
        }
    }

    public override void SaveState()
    {
        checkpointState = state;

        if (state == State.Attack)
        {
            checkpointVelocity = rigidbody.velocity;
        }
    }

    public override void RestoreState()
    {
        state = checkpointState;

        // Restoring to Idle makes the body kinematic again, so it stays put until triggered again.
        if (state == State.Idle)
        {
            rigidbody.isKinematic = true;
        }
        else
        {
            rigidbody.isKinematic = false;
            rigidbody.velocity = checkpointVelocity;
        }
    }
}
