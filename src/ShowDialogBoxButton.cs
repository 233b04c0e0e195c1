/*
 * On click, if the click focus manager accepts this collider, shows a dialog: one spawned from the
 * prefab and reused on later clicks, or a standard dialog built from the text fields when no
 * prefab is set.
 */
using UnityEngine;

public class ShowDialogBoxButton : MonoBehaviour
{
    public GameObject dialogBoxPrefab;
    public string standardDialogText;
    public string acceptButtonText;
    public string titleText;

    private UIDialogBox dialog;

    void OnClick()
    {
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
        {
            return;
        }

        // Standard dialog box.
        if (dialogBoxPrefab != null)
        {
            // The spawned dialog is cached, so later clicks show the same instance.
            if (dialog == null)
            {
                GameObject dialogObject = Singleton<UIManager>.Instance.SpawnPrefab(dialogBoxPrefab);
                dialog = dialogObject.GetComponent<UIDialogBox>();
                Logger.Assert(dialog != null, "Trying to spawn a dialog that doesn't have a UIDialogBox in its root! (" + dialogBoxPrefab.name + ")");
            }
            // If the prefab has no UIDialogBox, nothing is shown and the next click spawns again.
            if (dialog != null)
            {
                Singleton<WindowManager>.Instance.ShowDialog(dialog);
            }
        }
        else
        {
            Singleton<UIManager>.Instance.ShowDialog(standardDialogText, acceptButtonText, null, titleText, null);
        }
    }
}
