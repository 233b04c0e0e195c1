/*
 * Shares a screenshot and a localized tournament message to Twitter or Facebook through
 * PlatformTools. OnClick builds the message and calls CaptureScreenshot, which deletes any old
 * file, hides the listed objects and sets saveInProgress. LateUpdate then starts the capture and,
 * on later frames, polls until the file exists. Once it does, ShareImage sends the image and
 * re-shows the hidden objects. The two flags keep a second capture from starting while one is
 * pending.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Captures a screenshot to a file and passes it to the PlatformTools.
/// </summary>
public class SocialNetworkScreenshot : MonoBehaviour {

    private static readonly string FILE_NAME = "windupknight2.png";
    public enum socialPlatform { Twitter, Facebook }
    
	public socialPlatform platform;
	public GameObject[] hideForShot;

    private bool saveInProgress = false;
    private bool saveStarted = false;
	private string message = string.Empty;

	public void CaptureScreenshot(string withMessage)
	{
		// Calls made while a capture is pending are ignored, so repeated taps don't restart it.
		if(!saveInProgress && !saveStarted)
		{
			saveInProgress = true;
			saveStarted = false;

			// In case there's already a screenshot from before, delete it.
			string saveFilePath = GetPathToFile();
			// SaveComplete only checks whether the file exists, so a leftover file would be taken
			// at once as the new shot.
			if(File.Exists(saveFilePath)) File.Delete(saveFilePath);

			for(int i = 0; i < hideForShot.Length; i++)
			{
				hideForShot[i].SetActive(false);
			}

			message = withMessage;

			Logger.Log ("Saving screenshot to " + saveFilePath);
		}
	}

    private string GetPathToFile()
    {
        return Application.persistentDataPath + "/" + FILE_NAME;
    }

    private bool SaveComplete()
    {
        return File.Exists(GetPathToFile());
    }

	void ShareImage(string path)
	{
		Logger.Log ("Image saved to " + path);

		if(platform == socialPlatform.Twitter)
		{
			PlatformTools.Instance.TwitterSendTweet(message, path);
		}
		else if(platform == socialPlatform.Facebook)
		{
			PlatformTools.Instance.FacebookSendMessage(message, path);
		}
		
		for(int i = 0; i < hideForShot.Length; i++)
		{
			hideForShot[i].SetActive(true);
		}
	}

    // Update is called once per frame
    void LateUpdate()
    {
        if (saveInProgress)
        {
            // The first LateUpdate only starts the capture. Later ones check for the finished
            // file, then reset both flags before sharing.
            if (!saveStarted)
            {
                saveStarted = true;
                Application.CaptureScreenshot(FILE_NAME);
            }
            else if (SaveComplete())
            {
                saveInProgress = false;
                saveStarted = false;
                ShareImage(GetPathToFile());
            }
        }
    }
    

    void OnClick()
    {
		// The click is dropped unless ClickFocusManager accepts this object's collider.
		if(!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) return;

        string format = Localization.Localize("ShareTournamentMessageFormat");
        // The localized format receives the tournament rank and the last score as its two
        // arguments.
        string shareMessage = string.Format(format,Singleton<TournamentManager>.Instance.Rank,Singleton<TournamentManager>.Instance.LastScore);

        shareMessage = Utils.StripSplitMarkers(shareMessage);
		CaptureScreenshot(shareMessage);
    }
}
