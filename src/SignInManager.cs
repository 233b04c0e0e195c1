using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Singleton to manage the sign in state for all platforms, currently just Google Play.
public class SignInManager : MonoBehaviour
{
    private bool waitingOnNetwork;

    // Sign in has completed.
    void SignInComplete()
    {
        string id = PlatformTools.Instance.GetPlayerID();
        Logger.Log("Logged in.  Player id is: " + id);
        // The alias is assigned only for a non-null id, but the analytics events below are sent
        // either way.
        if (id != null)
        {
            StartCoroutine(AddPlatformAlias(id));
        }

		// Send platform event but not actual platform-specific event:
		Analytics.LogEvent(Analytics.Event.ConnectedToPlatformGameAPI);
		// Send actual platform-specific event:
		if (Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
		{
			Analytics.LogEvent(Analytics.Event.ConnectedToGooglePlay);
		}
		else if (Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.Amazon)
		{
			Analytics.LogEvent(Analytics.Event.ConnectedToGameCircle);
		}
	}

    // Assign the platform player id as an alias once the backend has synced.
    private IEnumerator AddPlatformAlias(string id)
    {
        // The flag stops a second sign-in from starting another alias wait while one is still
        // pending.
        if (!waitingOnNetwork)
        {
            waitingOnNetwork = true;
            yield return StartCoroutine(Singleton<BackendInterface>.Instance.WaitForFirstStateSync());
            // The first sync alone is not enough; the backend must also report that it can assign
            // an alias.
            while (!Singleton<BackendInterface>.Instance.CanAssignAlias())
            {
                yield return null;
            }

            Logger.Log("First sync completed.  Assigning alias...");
            // Only Google Play and Amazon get an alias; on other stores the wait runs and nothing
            // is assigned.
            if (Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
            {
                Singleton<BackendInterface>.Instance.AssignAlias(BackendInterface.AliasType.GooglePlus, id, string.Empty);
            }
            else if (Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.Amazon)
            {
                Singleton<BackendInterface>.Instance.AssignAlias(BackendInterface.AliasType.GameCircle, id, string.Empty);
            }
            waitingOnNetwork = false;
        }
    }
}
