/*
 * Only holds scene references to a pause button and a restart button.
 */
using UnityEngine;

public class PauseParams : MonoBehaviour {
	public GameObject pauseButton;
	public GameObject restartButton;
}
