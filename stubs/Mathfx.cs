// Stand-in for the Mathfx interpolation helpers (Mathfx, MathfxExt): eased blends between two values.
using UnityEngine;

public static class Mathfx {
	// Eases in and out (smoothstep curve 3t^2 - 2t^3).
	public static float Hermite(float start, float end, float value) {
		return Mathf.Lerp(start, end, value * value * (3f - 2f * value));
	}

	// Eases out: fast at the start, slow at the end (a quarter sine).
	public static float Sinerp(float start, float end, float value) {
		return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}

	// Eases in: slow at the start, fast at the end (one minus a quarter cosine).
	public static float Coserp(float start, float end, float value) {
		return Mathf.Lerp(start, end, 1f - Mathf.Cos(value * Mathf.PI * 0.5f));
	}

	// Whether val lies within range of about.
	public static bool Approx(Vector3 val, Vector3 about, float range) {
		return (val - about).sqrMagnitude < range * range;
	}
}

public static class MathfxExt {
	// Clamps each component of value between those of min and max.
	public static Vector3 ClampVector(Vector3 value, Vector3 min, Vector3 max) {
		return new Vector3(Mathf.Clamp(value.x, min.x, max.x), Mathf.Clamp(value.y, min.y, max.y), Mathf.Clamp(value.z, min.z, max.z));
	}
}
