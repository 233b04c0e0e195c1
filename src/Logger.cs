using UnityEngine;

/// <summary>
/// The game's log: everything goes to the engine's debug log.
/// </summary>
public class Logger {
	public static void Log(object message) {
		Debug.Log(message);
	}

	public static void Error(object message) {
		Debug.LogError(message);
	}

	/// <summary>
	/// Logs the message as an error when the condition is false; execution goes on.
	/// </summary>
	public static void Assert(bool condition, object message) {
		if (!condition) {
			Debug.LogError("Assert failed: " + message);
		}
	}
}
