// Stand-in for the NGUI-style UI toolkit's tweens and callbacks: UITweener, TweenPosition,
// TweenScale, EventDelegate. A tween runs in Update over its duration and then calls onFinished.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback bound by method name: Execute calls methodName (no arguments, any access) on target.
/// </summary>
[System.Serializable]
public class EventDelegate {
	public MonoBehaviour target;
	public string methodName;

	public void Execute() {
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null) {
				m.Invoke(target, null);
				return;
			}
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

/// <summary>
/// Moves a factor from 0 to 1 (forward) or 1 to 0 (reverse) over duration seconds, after delay,
/// on the unscaled clock when ignoreTimeScale is set, and applies it each frame. A Once tween
/// stops at the end, disables itself and runs onFinished; Loop starts over; PingPong turns back.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	bool started;
	float startTime;

	void Update() {
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float now = ignoreTimeScale ? RealTime.time : Time.time;
		if (!started) {
			started = true;
			startTime = now + delay;
		}
		if (now < startTime) return;

		factor += (duration > 0f ? delta / duration : 1f) * direction;
		if (style == Style.Loop) {
			if (factor > 1f || factor < 0f) factor -= Mathf.Floor(factor);
		} else if (style == Style.PingPong) {
			if (factor > 1f) {
				factor = 1f - (factor - Mathf.Floor(factor));
				direction = -direction;
			} else if (factor < 0f) {
				factor = -factor;
				factor -= Mathf.Floor(factor);
				direction = -direction;
			}
		}

		if (style == Style.Once && (duration <= 0f || (direction > 0f && factor >= 1f) || (direction < 0f && factor <= 0f))) {
			factor = Mathf.Clamp01(factor);
			Apply(factor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		} else {
			Apply(factor);
		}
	}

	/// <summary>
	/// Runs the tween forward (or in reverse) from where it is, enabling it.
	/// </summary>
	public void Play(bool forward = true) {
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>
	/// Puts the tween back at its start for the current direction and applies that value; the
	/// delay counts again.
	/// </summary>
	public void ResetToBeginning() {
		started = false;
		factor = direction < 0f ? 1f : 0f;
		Apply(factor);
	}

	// Applies the value for a factor between 0 (from) and 1 (to).
	protected abstract void Apply(float factor);
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float factor) {
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Apply(float factor) {
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
