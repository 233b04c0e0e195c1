using UnityEngine;

/// <summary>
/// Game analytics. The analytics service is not part of this build: every event goes to the log.
/// </summary>
public class Analytics {
	public enum Event {
		Startup,
		NewGame,
		ContinuedGame,
		UnlockedGame,
		UnlockedSpecialOffer,
		SpecialOfferTimeRemaining,
		ConnectedToPlatformGameAPI,
		ConnectedToGooglePlay,
		ConnectedToGameCircle
	}

	public enum Goal {
		PlayerUnlockedGameAtFullPrice,
		PlayerUsedSpecialOffer
	}

	public static void LogEvent(string eventName) {
		Logger.Log("Analytics: " + eventName);
	}

	public static void LogEvent(Event analyticsEvent) {
		LogEvent(analyticsEvent.ToString());
	}

	public static void LogEventWithValue(string eventName, float value) {
		Logger.Log("Analytics: " + eventName + " = " + value);
	}

	public static void LogEventWithValue(Event analyticsEvent, float value) {
		LogEventWithValue(analyticsEvent.ToString(), value);
	}

	public static void LogEventWithPosition(string eventName, Vector3 position) {
		Logger.Log("Analytics: " + eventName + " at " + position);
	}

	/// <summary>
	/// Logged, and handed to the platform layer, which tracks test goals.
	/// </summary>
	public static void TestGoalReached(Goal goal) {
		Logger.Log("Analytics: goal " + goal);
		PlatformTools.Instance.TestGoalReached(goal.ToString());
	}
}
