/*
 * Shows a sign-in button only on the Google Play billing platform while the player is signed out.
 * It rechecks the sign-in state about once a second and hides itself after sign-in. A click opens
 * a confirmation dialog before signing in.
 */
using UnityEngine;

public class GooglePlaySignInButton : MonoBehaviour
{
    float nextCheckTime;

    void Awake()
    {
        // Show the button only on GooglePlay, and only when not already signed in.
        bool showButton = false;

        if(Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
        {
            showButton = !PlatformTools.Instance.GetSignedIn();
        }

        gameObject.SetActive(showButton);
    }

    // Update is called once per frame
    void Update()
    {
        if(Time.time > nextCheckTime)
        {
            // Polling stops once the player is signed in, because deactivating the object also
            // stops Update.
            active = !PlatformTools.Instance.GetSignedIn();
            if(active)
            {
                nextCheckTime = Time.time + 1;
            }else
            {
                gameObject.SetActive(active);
            }
        }
    }

    void OnClick()
    {
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
            return;
        
        Singleton<UIManager>.Instance.ShowDialog("PushGoogleLogin", "AcceptButton", null, null, (int dialogValue) => {
            // Only a dialog result of 0 starts sign-in; any other result closes the dialog without
            // doing anything.
            if(dialogValue == 0)
            {
                PlatformTools.Instance.SignIn(true);
            }
        });
    }
}
