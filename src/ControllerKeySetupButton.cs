/*
 * Drives one key-binding button in the controller setup dialog. A click turns it to the listening
 * colour with a waiting label and asks the dialog to listen for its key. The dialog later calls
 * Finished or Conflict to show the outcome. Start records the button's starting colour as the
 * default and registers the button with the dialog under its key.
 */
using UnityEngine;

public class ControllerKeySetupButton : MonoBehaviour
{
    public UIControllerSetupDialog dialog;
    public InventoryManager.ConfigurableKey targetKey;
    public ColorSwatch.ColorName listeningColor;
    public ColorSwatch.ColorName conflictColor;
    public ColorSelector buttonColor;
    public UILabel buttonName;

    private ColorSwatch.ColorName defaultColor;

    public void OnClick()
    {
        // A click the focus manager refuses changes nothing, not even the colour.
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
        {
            return;
        }

        buttonColor.SelectedColor = listeningColor;
        buttonName.text = Localization.Localize("WaitingForKey");
        dialog.ListenForKey(targetKey);
    }

    /// <summary>
    /// Called when a key has been assigned; restores the normal look
    /// </summary>
    public void Finished()
    {
        buttonColor.SelectedColor = defaultColor;
        buttonName.text = Localization.Localize("Key" + targetKey.ToString());
    }

    /// <summary>
    /// Called when the assigned key clashes with another binding
    /// </summary>
    public void Conflict()
    {
        buttonColor.SelectedColor = conflictColor;
        buttonName.text = Localization.Localize("Key" + targetKey.ToString());
    }

    void Start()
    {
        // Captured here so that Finished can return the button to the colour set in the inspector.
        defaultColor = buttonColor.SelectedColor;
        buttonName.text = Localization.Localize("Key" + targetKey.ToString());
        dialog.RegisterButton(this, targetKey);
    }
}
