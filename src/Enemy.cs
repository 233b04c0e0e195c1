/*
 * Drives an enemy that sleeps until the player is within a horizontal wake distance while also
 * vertically aligned. On waking it applies its initial velocity and may play its attack, and while
 * asleep and off screen it may turn to face the player's side. HitComplete either starts death or
 * plays hit effects and camera shake. Freezing swaps in a stone shader, disables the component and
 * spawns a rock controller. remainingLifeTime counts down in Update and calls Die at zero, and
 * SaveState and RestoreState snapshot lifetime, shader, frozen flag and kinematic state for
 * checkpoints.
 */
using UnityEngine;

public class Enemy : CheckpointBehavior {

	public Renderer myRenderer;

	public GameObject deathEffect, enemyTookHitEffect, enemyDealtHitEffect, enemyAttackEffect;
	public TrailRenderer attackTrailEffect;
	public bool dieOnCollision = true;
    public bool allowTurnAround = true;
	public AnimationClip deathAnimation, idleAnimation, attackAnimation;
	public Animation animator;
	public Collider[] deactivateComponentsOnDeath;
	
	public Vector3 deathImpulse, initialVelocity;
	public float sleepUntilCloseDistance, verticalAlignmentTolerance, shakeOnHitMagnitude, shakeOnHitJitterDuration;
    public float runSpeed = 0F;
	public AudioSet idleSoundSet, attackSoundSet, deathSoundSet;
	
	public GameObject frozenRockSpawner;
	
	private Shader frozenShader;
	
	void Start() {
		if(animator) {
			if(deathAnimation)
				animator.AddClip(deathAnimation, "death");
			if(idleAnimation)
				animator.AddClip(idleAnimation, "idle");
			if(attackAnimation)
				animator.AddClip(attackAnimation, "attack");
		}
		
		frozenShader = Shader.Find("SelriRix/Stone");
		
		ResetState();
		
		if(attackTrailEffect) {
			attackTrailEffect.renderer.enabled = false;
		}
    }
	
	float remainingLifeTime;
	GameObject player;
	bool sleeping, playedIdleSound;
	void ResetState() {
		// The countdown starts from the last checkpoint snapshot, which is zero before any
		// SaveState, so a fresh enemy has no timed death.
		remainingLifeTime = checkpointRemainingLifeTime;
		
		// Only a positive wake distance makes the enemy start asleep, and a sleeping enemy gets
		// its initial velocity when it wakes.
		sleeping = sleepUntilCloseDistance > 0.0f;
		
		if(!rigidbody.isKinematic)
			rigidbody.velocity = Vector3.zero;
		
		if(!sleeping && initialVelocity.sqrMagnitude > 0.0f)
			rigidbody.velocity = initialVelocity;
		
		if(animator && idleAnimation) {
			animator.Play("idle");
			animator["idle"].normalizedTime = Random.value;
		}
		
		if(myRenderer == null)
			myRenderer = renderer;
		
		if(attackTrailEffect) {
			attackTrailEffect.renderer.enabled = false;
		}


        // The player is found again on every reset, because BeginDeath clears it.
        player = GameObject.FindWithTag("Player");
		
		frozen = false;
    }

    void Update() {
        if (player) {
            float horizontalDistance = transform.position.x - player.transform.position.x;
            // Waking needs the horizontal gap below sleepUntilCloseDistance and the vertical gap
            // below verticalAlignmentTolerance, while turning is allowed out to three times the
            // wake distance; e.g. with distance 4 and tolerance 1, a level player 10 units away
            // allows a turn and one 3 units away wakes it.
            bool shouldBreakSleep = Mathf.Abs(horizontalDistance) < sleepUntilCloseDistance, verticallyAligned = Mathf.Abs(player.transform.position.y - transform.position.y) < verticalAlignmentTolerance;
            bool shouldAllowRotate = Mathf.Abs(horizontalDistance) < (sleepUntilCloseDistance * 3f);
						
            if (sleeping)
            {
                bool onScreen = myRenderer != null && myRenderer.isVisible;
                if (allowTurnAround)
                {
                    // Turning happens only while off screen; the right axis is negated so that the
                    // sign of transform.right.x matches the sign of the gap.
                    if (!onScreen && shouldAllowRotate && verticallyAligned)
                    {
                        if (Mathf.Sign(horizontalDistance) != Mathf.Sign(this.transform.right.x))
                        {
                            this.transform.right = this.transform.right * -1F;
                        }
                    }
                }
                
                if (shouldBreakSleep && verticallyAligned) {
                    // wake
                    sleeping = false;
									
                    if(initialVelocity.sqrMagnitude > 0.0f)
                        rigidbody.velocity = initialVelocity;
                    
                    if(animator && attackAnimation) {
                        // The attack plays only when the facing sign matches the gap sign, the
                        // same rule the turn enforces.
                        if(Mathf.Sign(horizontalDistance) == Mathf.Sign(transform.right.x)) {
                            attackSoundSet.Play(transform);
							
                            animator.Play("attack");
                            animator.PlayQueued("idle");
                        }
                    }
                    
                    if(enemyAttackEffect) {
                        Instantiate(enemyAttackEffect, transform.position, transform.rotation);
                    }
                    
                    if(attackTrailEffect) {
                        attackTrailEffect.renderer.enabled = true;
                    }
                }
                else if(verticallyAligned && onScreen && !playedIdleSound) {
                    playedIdleSound = true;
                    
                    idleSoundSet.Play(transform);
                }
                else {
                    // Returning here also skips the lifetime countdown below for a sleeping enemy
                    // that neither wakes nor plays its idle sound.
                    return;
                }
            }
            else if (!sleeping && !shouldBreakSleep && sleepUntilCloseDistance > 0.0f) {
                //sleep
                sleeping = true;
                
                // The enemy falls back asleep once the player leaves the wake distance, and the
                // trail is hidden again.
                if(attackTrailEffect) {
                    attackTrailEffect.renderer.enabled = false;
                }
            }
        }
		if(remainingLifeTime > 0.0f) {
			remainingLifeTime -= Time.deltaTime;
			
			if(remainingLifeTime <= 0.0f)
				Die();
		}
	}
	
	void HitComplete(bool otherTookHit) {
		// When the other side did not take the hit and dieOnCollision is set, death starts;
		// otherwise the dealt-hit effect plays at the player and the camera may shake.
		if(dieOnCollision && !otherTookHit) {
			BeginDeath();
		}
		else {
            if(enemyDealtHitEffect != null) {
				Instantiate(enemyDealtHitEffect, player.transform.position, Quaternion.identity);
			}
			
			if(shakeOnHitMagnitude != 0.0f) {
				GameObject mainCamera = GameObject.FindWithTag("MainCamera");
				
				FollowCameraScript fCamera = mainCamera.GetComponent<FollowCameraScript>();
				
				fCamera.SetShake(shakeOnHitMagnitude, shakeOnHitJitterDuration);
			}
		}
	}
	
	void BeginDeath() {
		// Without both an animator and a death clip the enemy dies at once; otherwise Die waits
		// for the clip's length through the lifetime countdown.
		if(animator && deathAnimation) {
			if(enemyTookHitEffect != null) {
				Instantiate(enemyTookHitEffect, transform.position, Quaternion.identity);
			}
			
			// Clearing player stops Update's wake and sleep logic while the death animation runs.
			player = null;
			
			deathSoundSet.Play(transform);
			
			animator.Play("death");
			remainingLifeTime = deathAnimation.length;
			
			if(deactivateComponentsOnDeath != null) {
				for(int i = 0; i < deactivateComponentsOnDeath.Length; i++)
					deactivateComponentsOnDeath[i].enabled = false;
			}
			
			if(deathImpulse.sqrMagnitude > 0.0f) {
				rigidbody.isKinematic = false;
				rigidbody.velocity = deathImpulse;
			}
		}
		else {
			Die();
		}
	}
	
	bool frozen;
	GameObject frozenSpawner;
	void Freeze() {
		if(player) {
			player.GetComponent<KnightInventory>().ActionSuccessful();
		}
		
		SetFrozenState();
	}
	
	void SetFrozenState() {
		frozen = true;
		
		myRenderer.material.shader = frozenShader;
		
		if(animator)
			animator.Stop();
		
		if(deactivateComponentsOnDeath != null) {
			for(int i = 0; i < deactivateComponentsOnDeath.Length; i++)
				deactivateComponentsOnDeath[i].enabled = false;
		}
		
		// At most one rock spawner exists at a time, and RestoreState destroys it and clears the
		// reference.
		if(frozenRockSpawner && frozenSpawner == null) {
			frozenSpawner = Instantiate(frozenRockSpawner, transform.position, Quaternion.identity) as GameObject;
			
			if(frozenSpawner) {
				frozenSpawner.GetComponent<FrozenEnemyControl>().SetParent(gameObject);
			}
		}
		
		// Freezing sends the same EnemyDeath message as Die, even though the object stays in the
		// scene.
		gameObject.SendMessageUpwards("EnemyDeath", null, SendMessageOptions.DontRequireReceiver);
		
		// Disabling the component stops Update, so a frozen enemy neither wakes nor times out.
		enabled = false;
	}
	
    void Die() {
		if(deathEffect) {
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		
		gameObject.SendMessageUpwards("EnemyDeath", null, SendMessageOptions.DontRequireReceiver);

        Singleton<AchievementUnlocker>.Instance.IncreaseEnemiesKilled(Singleton<GameProgression>.Instance.GetCurrentLevel());

		Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
	}

	float checkpointRemainingLifeTime;
	Shader checkpointShader;
	bool checkpointFrozen, checkpointKinematic;
	public override void SaveState() {
		checkpointRemainingLifeTime = remainingLifeTime;
		
		checkpointShader = myRenderer.material.shader;
		checkpointFrozen = frozen;
		checkpointKinematic = rigidbody.isKinematic;
	}
	
	/// <summary>
	/// Order matters here: ResetState reloads the saved lifetime, the colliders are re-enabled, and
	/// a saved frozen state is applied last, which disables the colliders and the component again.
	/// </summary>
	public override void RestoreState() {
		myRenderer.material.shader = checkpointShader;
		rigidbody.isKinematic = checkpointKinematic;
		
		enabled = true;
		
		ResetState();
		
		if(deactivateComponentsOnDeath != null) {
			for(int i = 0; i < deactivateComponentsOnDeath.Length; i++)
				deactivateComponentsOnDeath[i].enabled = true;
		}
		
		if(frozenSpawner) {
			Destroy(frozenSpawner);
			frozenSpawner = null;
		}
		
		if(checkpointFrozen) {
			SetFrozenState();
		}
	}
}
