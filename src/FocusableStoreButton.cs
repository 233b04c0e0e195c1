/*
 * Store item entry. Focus and Defocus recolor the buy and equip sprites, skipping any sprite that
 * is not assigned. Arriving from Up or Down presses and releases the matching scroll arrow, so the
 * list follows the selection. Clicked acts on whichever button is active.
 */
using UnityEngine;

public class FocusableStoreButton : Focusable {
    public ArmoryBuyButton buyButton;
    public ArmoryEquipButton equipButton;
    public ScrollingPanelArrow upArrow;
    public ScrollingPanelArrow downArrow;
    public UISprite focusSpriteBuy;
    public UISprite focusSpriteEquip;
    public string focusedSpriteName = "buttonGreen";
    public string unfocusedSpriteName = "buttonBrown";
    
    public override void Focus( Focusable.Direction fromDirection ) {
        Logger.Log("FOCUSED " + fromDirection);
        base.Focus(fromDirection);
        if (focusSpriteBuy) {
            focusSpriteBuy.spriteName = focusedSpriteName;
        }
        if (focusSpriteEquip) {
            focusSpriteEquip.spriteName = focusedSpriteName;
        }
        
        if (fromDirection == Focusable.Direction.Up) {
            // Up arrives when the user pressed Down (see Focusable.Update), and this sends upArrow
            // a press followed at once by a release.
            upArrow.OnPress(true);
            upArrow.OnPress(false);
        } else if ( fromDirection == Focusable.Direction.Down) {
            downArrow.OnPress(true);
            downArrow.OnPress(false);
        }
    }
    
    public override void Defocus( Focusable.Direction toDirection ) {
        base.Defocus(toDirection);
        if (focusSpriteBuy) {
            focusSpriteBuy.spriteName = unfocusedSpriteName;
        }
        if (focusSpriteEquip) {
            focusSpriteEquip.spriteName = unfocusedSpriteName;
        }
    }
    
    public override void Clicked() {
        // The buy button takes priority. activeSelf checks only each button's own flag, and if
        // neither button is active, the click does nothing.
        if (buyButton.gameObject.activeSelf) {
            buyButton.ControllerClick();
        } else if (equipButton.gameObject.activeSelf) {
            equipButton.ControllerClick();
        }
    }
}
