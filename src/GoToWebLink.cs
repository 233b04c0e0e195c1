/*
 * Opens url on click once the focus manager accepts this collider.
 */
using UnityEngine;

public class GoToWebLink : MonoBehaviour
{
	public string url;
	private void OnClick()
	{
		if (!ClickFocusManager.Instance.ProposeClick(this.gameObject.collider)) return;
		PlatformTools.Instance.OpenURL(url);
	}

}
