/// <summary>
/// Holds scene references to the pause and restart buttons for other code to read.
/// </summary>
public class PauseParams : UnityEngine.MonoBehaviour {
	public UnityEngine.GameObject pauseButton;
	public UnityEngine.GameObject restartButton;
	public PauseParams() {}
}
