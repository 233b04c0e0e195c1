using UnityEngine;

/// <summary>
/// Simple NGUI sprite stretch logic, making it fit the screen -- just add it to a gameObject with a UISprite.
/// </summary>
[ExecuteInEditMode]
public class StretchToFit : MonoBehaviour
{
	public bool stretchVertical;
	public bool stretchHorizontal;
	
	void ApplyStretch()
	{
        var widget = GetComponent<UIWidget>();
		if (widget)
		{
            float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);

			if (stretchHorizontal)
                widget.width  = (int)(Screen.width  * adjust / transform.localScale.x) + 1;
            
			if (stretchVertical) 
                widget.height = (int)(Screen.height * adjust / transform.localScale.y) + 1;
        }
	}
		
	/// <summary>
	/// Runs once, so a later change in screen size is not picked up.
	/// </summary>
	void Start(){ ApplyStretch(); }
}
