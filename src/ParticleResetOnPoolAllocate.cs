public class ParticleResetOnPoolAllocate : UnityEngine.MonoBehaviour {
	public UnityEngine.ParticleSystem particleSys;
	public ParticleResetOnPoolAllocate() {}
	/// <summary>
	/// Restarts the particle system each time the object is handed out again.
	/// </summary>
	public void PoolReset() {
		particleSys.Play();
	}
}
