/*
 * Base for on/off setting buttons. OnEnable reads the state through GetOn; each click that
 * ClickFocusManager accepts flips it, passes it to SetOn and redraws the localized On/Off label
 * and, when set, the on or off sprite. Subclasses supply GetOn and SetOn; the defaults report off
 * and store nothing.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {
    public UILabel label;
    public UISprite sprite;
    public string spriteOnName;
    public string spriteOffName;

    private bool turnedOn = false;
    private int spriteWidth;
    private int spriteHeight;

    protected virtual bool GetOn() {
        return false;
    }

    protected virtual void SetOn(bool on) {
    }

    /// <summary>
    /// The size captured here is the box passed to Utils.FitSprite every time the sprite name
    /// changes.
    /// </summary>
    void Awake() {
        if (sprite != null) {
            spriteWidth = sprite.width;
            spriteHeight = sprite.height;
        }
    }

    void OnEnable() {
        turnedOn = GetOn();
        Logger.Log("on enable " + turnedOn);
        UpdateButtonArt(turnedOn);
    }

    void OnClick() {
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
            return;
        }
        Logger.Log("on click");
        turnedOn = !turnedOn;
        Logger.Log("set to " + turnedOn);
        SetOn(turnedOn);
        UpdateButtonArt(turnedOn);
    }

    void UpdateButtonArt(bool on) {
        Logger.Log("update button art to " + on);
        if (on) {
            label.text = Localization.Localize("On");
            if (sprite) {
                sprite.spriteName = spriteOnName;
                Utils.FitSprite(sprite, spriteWidth, spriteHeight);
            }
        } else {
            label.text = Localization.Localize("Off");
            if (sprite) {
                sprite.spriteName = spriteOffName;
                Utils.FitSprite(sprite, spriteWidth, spriteHeight);
            }
        }
    }
}
