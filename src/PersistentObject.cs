public class PersistentObject : UnityEngine.MonoBehaviour {
	public PersistentObject() {}
	/// <summary>
	/// Keeps this object alive across scene loads.
	/// </summary>
	private void Awake() {
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}
}
