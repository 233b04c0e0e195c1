using UnityEngine;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Fills one message card from a RavenInfo: the localized name, address and body, the promoted and
/// repost markers, a timestamp and the author's avatar from RavenDatabase. Hashtags and mentions in
/// the body are tinted with NGUI color tags.
/// </summary>
public class RavenEntry : SelriRixBehavior
{
	public UILabel title;
	public UILabel address;
	public UILabel message;
	public GameObject retweetParent;
	public UILabel retweetedBy;
	public GameObject promotedTweet;
	public UISprite picture;
	public Color nameColor;
	public Color hashtagColor;
	public UILabel time;
	public UITexture avatarTexture;

	private string nameColorString;
	private string hashtagColorString;

	void Awake()
	{
		// Scales each 0–1 channel to a two-digit hex NGUI tag, e.g. (1, 0.5, 0) gives "[FF7F00]";
		// ProcessText inserts these strings.
		hashtagColorString = string.Format("[{0:X2}{1:X2}{2:X2}]", (int)(hashtagColor.r*255.0f), (int)(hashtagColor.g*255.0f), (int)(hashtagColor.b*255.0f));
		nameColorString = string.Format("[{0:X2}{1:X2}{2:X2}]", (int)(nameColor.r*255.0f), (int)(nameColor.g*255.0f), (int)(nameColor.b*255.0f));
	}

	public void Setup(RavenDatabase.RavenInfo info, int minutesSincePosted)
	{
		title.text = Localization.Localize("RavenName"+info.author);
		address.text = Localization.Localize("RavenAddress"+info.author);
		message.text = ProcessText(Localization.Localize(info.message));

		if(info.isPromoted == true)
		{
			promotedTweet.SetActive(true);
		}
		else
		{
			promotedTweet.SetActive(false);
		}

		// A null or empty name hides the repost row.
		if(info.retweetedBy != null && info.retweetedBy != string.Empty)
		{
			retweetParent.gameObject.SetActive(true);
			retweetedBy.text = Localization.Localize("RavenName"+info.retweetedBy);
		}
		else
		{
			retweetParent.gameObject.SetActive(false);
		}

		time.text = string.Format(Localization.Localize("RavenTimeStamp"), minutesSincePosted);

		avatarTexture.mainTexture = Singleton<RavenDatabase>.Instance.GetAvatarTexture(info.author);
		
	}

	private string ProcessText(string text)
	{
		// First, we fill in hashtags
		string hashtagRegex = @"#([^) ]+)";
		Regex hashtagMatcher = new Regex(hashtagRegex);
		// Wraps "#" and everything after it up to a space or ")" in the hashtag color and the
		// "[-]" close tag.
		string result = hashtagMatcher.Replace(text, hashtagColorString+"$0[-]");

		// Next, we fill in @mentions
		string mentionRegex = @"([•※][a-zA-Z0-9]+)";
		Regex mentionMatcher = new Regex(mentionRegex);
		// Mentions start with "•" or "※" followed by letters or digits; the color tags inserted
		// above contain neither, so they are not wrapped again.
		result = mentionMatcher.Replace(result, nameColorString+"$0[-]");

		return result;
	}
}
