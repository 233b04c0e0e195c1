/*
 * Replays the assigned particle system each time PoolReset is called.
 */
using UnityEngine;

public class ParticleResetOnPoolAllocate : MonoBehaviour {
	public ParticleSystem particleSys;
	public void PoolReset() {
		particleSys.Play();
	}
}
