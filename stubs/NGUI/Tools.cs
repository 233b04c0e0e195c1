// Stand-in for the NGUI-style UI toolkit's helpers: UICamera (the UI camera and the touch being
// handled), NGUITools, NGUIText, NGUIMath and RealTime (the engine's unscaled clock).
using UnityEngine;

/// <summary>
/// Marks the camera that draws the UI. The static fields describe the touch being handled; the
/// host sets them when it delivers an event (OnPress, OnDrag, OnClick) to a UI object.
/// </summary>
public class UICamera : MonoBehaviour {
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch {
		public Vector2 pos;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;

	// The camera of the first UICamera in the scene, or null.
	public static Camera mainCamera {
		get {
			UICamera ui = FindObjectOfType<UICamera>();
			return ui != null ? ui.GetComponent<Camera>() : null;
		}
	}
}

public static class NGUITools {
	/// <summary>
	/// Instantiates prefab under parent with a zero local position and rotation, unit scale and the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// The camera drawing the layer: a UICamera's camera first, then any enabled camera.
	/// </summary>
	public static Camera FindCameraForLayer(int layer) {
		int mask = 1 << layer;
		foreach (UICamera ui in Object.FindObjectsOfType<UICamera>()) {
			Camera c = ui.GetComponent<Camera>();
			if (c != null && (c.cullingMask & mask) != 0) return c;
		}
		foreach (Camera c in Camera.allCameras) {
			if ((c.cullingMask & mask) != 0) return c;
		}
		return null;
	}

	// The T on go or on its nearest parent holding one, active or not.
	public static T FindInParents<T>(GameObject go) where T : Component {
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent) {
			T c = t.gameObject.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	public static void SetActive(GameObject go, bool state) {
		go.SetActive(state);
	}
}

public static class NGUIText {
	// Extra line spacing added to every label (set for languages whose fonts need it).
	public static float globalLineHeightOffset;
}

public static class NGUIMath {
	/// <summary>
	/// Bounds, in relativeTo's local space, of the rectangles of the active widgets under content
	/// (each centred on its transform, width by height). Zero bounds when there are none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) {
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets) {
			float hx = w.width * 0.5f, hy = w.height * 0.5f;
			Vector3[] corners = {
				new Vector3(-hx, -hy, 0f), new Vector3(-hx, hy, 0f),
				new Vector3(hx, hy, 0f), new Vector3(hx, -hy, 0f)
			};
			foreach (Vector3 corner in corners) {
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>
	/// Slows velocity down over deltaTime (it falls by e^-strength per second) and returns the
	/// distance it covers meanwhile, velocity being a distance per 1/60 s.
	/// </summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime) {
		if (deltaTime > 1f) deltaTime = 1f;
		float keep = Mathf.Exp(-strength * deltaTime);
		Vector3 travelled = strength > 0f ? velocity * ((1f - keep) * 60f / strength) : velocity * (deltaTime * 60f);
		velocity = velocity * keep;
		return travelled;
	}

	/// <summary>
	/// Moves from toward to as a spring would over deltaTime: the remaining gap falls by
	/// e^-strength per second.
	/// </summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) {
		if (deltaTime > 1f) deltaTime = 1f;
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}
}

// Time that runs on while the game's time scale is 0 (the engine's unscaled clock).
public static class RealTime {
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
