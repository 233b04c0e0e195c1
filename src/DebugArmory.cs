/*
 * Only logs a deprecation error on Start, asking for its removal from the scene.
 */
using UnityEngine;

public class DebugArmory : MonoBehaviour {
	private void Start () {
		Logger.Error ("Debug armory is deprecated!  Delete it from the scene!");
	}
}
