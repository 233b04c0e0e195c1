/*
 * Loads the email table from a JSON resource in Awake, gives each email its attachment texture by
 * name, and indexes each one by name. CheckForNewMail walks the list in file order and takes the
 * first email whose trigger event is still unset and whose event, level and objective conditions
 * hold. It shows that email in a dialog and sets its event, so later calls pass over it. Awake
 * must run before CheckForNewMail, which reads the loaded list directly.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

public class EmailManager : MonoBehaviour 
{
    public GameObject latestEmailDialog;

    private List<EmailInfo> theEmails;
	/// <summary>
	/// Keyed by email name; Add throws on a duplicate name, and the catch in Awake logs it, so
	/// emails after that one are left unindexed.
	/// </summary>
	private Dictionary<string, EmailInfo> EmailLookup = new Dictionary<string, EmailInfo> ();

	public Texture2D[] attachmentTextures;

	void Awake()
	{
		// Any failure while loading, parsing or indexing is caught and logged, so Awake still
		// completes.
		try {
			TextAsset dataFile = Resources.Load ("Data/email") as TextAsset;
			string dataText = dataFile.text;

			JsonReader reader = new JsonReader (dataText);
			EmailCollection collection = reader.Deserialize<EmailCollection> ();

			if (collection != null) {
				theEmails = collection.emails;
				if (theEmails != null) {
					for (int i = 0; i < theEmails.Count; i++) {
						EmailInfo email = theEmails [i];
						email.attachmentTexture = MatchTexture(email.attachment);
						EmailLookup.Add (email.name, email);
					}
				}
				Logger.Log ("Email Database loaded.");
			}
		} catch (System.Exception e) {
			Logger.Log (e);
			Logger.Log("Failed to read email database, resetting...");
		}
	}

    /// <summary>
    /// Linear search by exact texture name, where the first match wins; returns null for a null or
    /// empty name or when nothing matches.
    /// </summary>
    private Texture2D MatchTexture(string name)
    {
        Texture2D tex = null;
        if (name != null && name.Length > 0)
        {
            for (int i = 0; i < attachmentTextures.Length; ++i)
            {
                if (attachmentTextures[i].name.Equals(name))
                {
                    tex = attachmentTextures[i];
                    break;
                }
            }
        }
        return tex;
    }

	public EmailInfo Get(string name) {
		EmailInfo email = null;
		if (EmailLookup.ContainsKey (name)) {
			email = EmailLookup [name];
        }
        return email;

	}

    public bool CheckForNewMail(System.Action dialogDismissedCallback)
    {
        bool didPopEmail = false;

        Logger.Log("check for new email");
        EmailInfo latestEmail = null;
        // Emails are checked in list order and the loop stops at the first that qualifies, so at
        // most one email is shown per call.
        for(int i = 0; i < theEmails.Count; ++i)
        {
            EmailInfo email = theEmails[i];
            // An email with no trigger event is never sent, and one whose event is already set is
            // skipped, because setting that event is what marks delivery.
            if (email.eventName == InventoryManager.SpecialEvents.NONE)
            {
                continue;
            }
            else if (Singleton<InventoryManager>.Instance.GetEvent(email.eventName))
            {
                continue;
            }

            bool shouldSend = true;

            // Every listed event must be set; a null array adds no condition.
            if (email.requiredTrueEvents != null)
            {
                for (int j = 0; j < email.requiredTrueEvents.Length; ++j)
                {
                    if (!Singleton<InventoryManager>.Instance.GetEvent(email.requiredTrueEvents[j]))
                    {
                        shouldSend = false;
                        break;
                    }
                }
            }

            // Every listed event must still be unset.
            if (shouldSend && email.requiredFalseEvents != null)
            {
                for (int j = 0; j < email.requiredFalseEvents.Length; ++j)
                {
                    if (Singleton<InventoryManager>.Instance.GetEvent(email.requiredFalseEvents[j]))
                    {
                        shouldSend = false;
                        break;
                    }
                }
            }

			// This check runs even when shouldSend is already false, and can only keep it false.
			if (email.requiredLevel != null) {
				if (!Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(email.requiredLevel, ObjectivesManager.ObjectiveType.CompleteLevel)) {
                    shouldSend = false;
				}
			}

			// A required count of zero or less turns this condition off; e.g. a count of 3 needs
			// at least three completed objectives of that type.
			if (shouldSend && email.requiredObjectiveCompletedCount > 0) {
				int completedCount = Singleton<ObjectivesManager>.Instance.CountTotalCompletedObjectivesByType(email.requiredObjectiveType);
				if (completedCount < email.requiredObjectiveCompletedCount) {
					shouldSend = false;
				}
			}

            if (shouldSend)
            {
                latestEmail = email;
                break;
            }
        }

        if (latestEmail != null)
        {
            Logger.Log("put up latest email");
            // The dialog is spawned and shown before SetUp fills it, and the close callback
            // ignores the dialog's value.
            GameObject newDialogBox = Singleton<UIManager>.Instance.SpawnPrefab(latestEmailDialog);
            UIDialogBox dialog = newDialogBox.GetComponent<UIDialogBox>();
            Singleton<WindowManager>.Instance.ShowDialog(dialog);

            EmailDialogBox emailDialog = newDialogBox.GetComponent<EmailDialogBox>();
            emailDialog.SetUp(latestEmail, delegate(int value)
            {
                if (dialogDismissedCallback != null)
                {
                    dialogDismissedCallback();
                }
            });

            didPopEmail = true;
            // Setting the event marks this email as delivered, so later calls skip it.
            Singleton<InventoryManager>.Instance.SetEvent(latestEmail.eventName, true);
        }

        return didPopEmail;

    }

    [System.Serializable]
    public class EmailInfo
    {
        public InventoryManager.SpecialEvents eventName = InventoryManager.SpecialEvents.NONE;

        public string name;

        public string from;

        public string subject;

        public string icon;

        public string body;

        public string attachment;

		public string requiredLevel;

        public InventoryManager.SpecialEvents[] requiredTrueEvents;

        public InventoryManager.SpecialEvents[] requiredFalseEvents;

        public ObjectivesManager.ObjectiveType requiredObjectiveType;

        public int requiredObjectiveCompletedCount;

		public Texture2D attachmentTexture;
    }

    [System.Serializable]
    public class EmailCollection
    {
        public List<EmailInfo> emails;
    }

}
