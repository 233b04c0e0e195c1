/*
 * Tints every UIWidget on this object with the swatch color for standardColor. This runs at Start,
 * whenever SelectedColor is set, and on ResetColor, in the editor as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ColorSelector : MonoBehaviour {

	public ColorSwatch.ColorName standardColor;

	public ColorSwatch.ColorName SelectedColor {
		get { return standardColor; }
		set { 
			standardColor = value;
			ColorUIWidgets();
		}
	}

	// Use this for initialization
	void Start () {
		ColorUIWidgets();
	}

	void ColorUIWidgets() {
		UIWidget[] widgets = gameObject.GetComponents<UIWidget>();
		Color c = Singleton<ColorSwatch>.Instance.GetColor(standardColor);
		for(int i=0; i<widgets.Length; i++) {
			widgets[i].color = c;
		}

	
	}

	public void ResetColor() {
		ColorUIWidgets();
	}

}
