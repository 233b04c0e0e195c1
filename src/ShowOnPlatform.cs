using UnityEngine;

// Script to show or hide gameobjects on certain platforms.
public class ShowOnPlatform : MonoBehaviour
{
    public bool iOS;            // Show on iOS?
	public bool android;		// Show on android?
	public bool amazon;		    // Show on Amazon?
    public bool tvPlatforms;    // Show on TV platforms?

	// Activate or deactivate the object based on the platform.
	void Start()
	{
        bool hide = false;
		// The iOS flag is never read; any store other than Amazon uses the android flag.
		if( Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.Amazon )
		{
			hide = !amazon;
		}
		else
		{
			hide = !android;
		}
        // TV platforms hide the object unless tvPlatforms is set, whatever the store flags say.
        if (!hide && !tvPlatforms && PlatformTools.Instance.IsTV())
        {
            hide = true;
        }
        gameObject.SetActive(!hide);
	}
}
