/*
 * Copies the swatch colors for the normal, hover and pressed states onto every UIButtonColor on
 * this object, at Start and on ResetColor. Changing the fields afterwards has no effect until
 * ResetColor is called.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ColorSelectorUIButton : MonoBehaviour {
	
	public ColorSwatch.ColorName normalColor;
	public ColorSwatch.ColorName hoverColor;
	public ColorSwatch.ColorName pressedColor;
	
	
	// Use this for initialization
	void Start () {
		ColorUIWidgets();
	}

	void ColorUIWidgets() {
		UIButtonColor[] buttons = gameObject.GetComponents<UIButtonColor>();
		Color normal = Singleton<ColorSwatch>.Instance.GetColor(normalColor);
		Color hover = Singleton<ColorSwatch>.Instance.GetColor(hoverColor);
		Color pressed = Singleton<ColorSwatch>.Instance.GetColor(pressedColor);
		for(int i=0; i<buttons.Length; i++) {
			buttons[i].defaultColor = normal;
			buttons[i].hover = hover;
			buttons[i].pressed = pressed;
		}
		
		
	}

	public void ResetColor() {
		ColorUIWidgets();
	}

}
