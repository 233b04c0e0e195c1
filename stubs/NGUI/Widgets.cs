// Stand-in for the NGUI-style UI toolkit's widgets and containers: UIWidget, UILabel, UISprite,
// UITexture, UIFont, UIPanel, UIRoot, UIScrollBar, UIScrollView, UIButtonColor. Nothing is drawn;
// each keeps the values the scripts set and read.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	/// <summary>
	/// Puts the widget on whole pixels: its local position is rounded. (There is no atlas here, so
	/// a sprite keeps its size.)
	/// </summary>
	public void MakePixelPerfect() {
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

[System.Serializable]
public class BMFont {
	public int baseOffset;
}

public class UIFont : MonoBehaviour {
	public BMFont bmFont = new BMFont();
	// When set, labels using this font draw with the replacement instead.
	public UIFont replacement;
}

public class UIPanel : MonoBehaviour {
	public int depth;
	// The clip window: x and y its centre, z and w its size, in the panel's local space.
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	/// <summary>
	/// The offset that moves content spanning min..max back inside the clip window (shifted by
	/// clipOffset). Content larger than the window may move until its edge meets the window's edge.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max) {
		Vector2 half = new Vector2(baseClipRegion.z * 0.5f, baseClipRegion.w * 0.5f);
		Vector2 centre = new Vector2(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y);
		Vector2 areaMin = centre - half;
		Vector2 areaMax = centre + half;
		Vector3 offset = Vector3.zero;
		float extraX = (max.x - min.x) - (areaMax.x - areaMin.x);
		if (extraX > 0f) { areaMin.x -= extraX; areaMax.x += extraX; }
		float extraY = (max.y - min.y) - (areaMax.y - areaMin.y);
		if (extraY > 0f) { areaMin.y -= extraY; areaMax.y += extraY; }
		if (min.x < areaMin.x) offset.x += areaMin.x - min.x;
		if (max.x > areaMax.x) offset.x -= max.x - areaMax.x;
		if (min.y < areaMin.y) offset.y += areaMin.y - min.y;
		if (max.y > areaMax.y) offset.y -= max.y - areaMax.y;
		return offset;
	}
}

public class UIRoot : MonoBehaviour {
	// The virtual screen height the UI is laid out for.
	public int manualHeight = 720;

	/// <summary>
	/// UI units per screen pixel under the root above go: manualHeight / Screen.height, or 1 with
	/// no root.
	/// </summary>
	public static float GetPixelSizeAdjustment(GameObject go) {
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		if (root == null) return 1f;
		return (float)root.manualHeight / Screen.height;
	}
}

public class UIScrollBar : MonoBehaviour {
	float scrollValue;
	// The bar's position from 0 to 1.
	public float value {
		get { return scrollValue; }
		set { scrollValue = Mathf.Clamp01(value); }
	}
}

public class UIScrollView : MonoBehaviour {
	Vector3 startPosition;
	Vector2 startClipOffset;

	void Awake() {
		startPosition = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) startClipOffset = panel.clipOffset;
	}

	/// <summary>
	/// Scrolls back to where the view started: its first position and its panel's clip offset.
	/// </summary>
	public void ResetPosition() {
		transform.localPosition = startPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = startClipOffset;
	}
}

public class UIButtonColor : MonoBehaviour {
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
}
