/*
 * Tests RavenDatabase and RavenEntry. The database is built as a scene would hold it, with avatar
 * textures looked up by author and by a locale-suffixed author. The tests check that an entry
 * shows the localized sender, coloured names and hashtags, the age in minutes, the avatar, and the
 * retweet and promoted parts. They also check that random ravens drawn by index do not repeat
 * until their level's book is used up, and that a Japanese locale picks Japanese text and avatars.
 * Dispose resets the locale to "en" after each test, since the tests change it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RavenTests : System.IDisposable {
	public void Dispose() {
		PlatformDevice.Locale = "en";
	}

	/// <summary>
	/// Both textures are shared static instances, so Assert.Same can check which lookup entry was
	/// used.
	/// </summary>
	static readonly Texture2D kingAvatar = new Texture2D(64, 64);
	static readonly Texture2D kingAvatarJa = new Texture2D(64, 64);

	// The raven database as the scene holds it, with its avatars set in the inspector.
	static RavenDatabase StartDatabase(string language) {
		// The locale is set before Host.Boot and before the database is activated.
		PlatformDevice.Locale = language;
		Host.Boot();
		GameObject go = new GameObject("Ravens");
		go.SetActive(false);
		RavenDatabase ravens = go.AddComponent<RavenDatabase>();
		ravens.avatarTextures = new List<RavenDatabase.AvatarLookup> {
			new RavenDatabase.AvatarLookup { author = "King", texture = kingAvatar },
			new RavenDatabase.AvatarLookup { author = "King_ja", texture = kingAvatarJa }
		};
		go.SetActive(true);
		return ravens;
	}

	[Fact]
	public void ARavenShowsItsLocalizedSenderColouredTagsAndAvatar() {
		RavenDatabase ravens = StartDatabase("en");
		UIScene.Language();
		GameObject go = new GameObject("Raven");
		go.SetActive(false);
		RavenEntry entry = go.AddComponent<RavenEntry>();
		entry.title = Host.Child(go, "Title").AddComponent<UILabel>();
		entry.address = Host.Child(go, "Address").AddComponent<UILabel>();
		entry.message = Host.Child(go, "Message").AddComponent<UILabel>();
		entry.retweetParent = Host.Child(go, "Retweet");
		entry.retweetedBy = Host.Child(entry.retweetParent, "By").AddComponent<UILabel>();
		entry.promotedTweet = Host.Child(go, "Promoted");
		entry.time = Host.Child(go, "Time").AddComponent<UILabel>();
		entry.avatarTexture = Host.Child(go, "Avatar").AddComponent<UITexture>();
		entry.nameColor = new Color(0f, 0.5f, 1f);
		entry.hashtagColor = new Color(1f, 0.5f, 0f);
		go.SetActive(true);
		EngineHost.RunFrame();

		RavenDatabase.RavenInfo[] first = ravens.GetSequence(0);
		Assert.Equal(new[] { "King", "Smith" }, first.Select(r => r.author));
		// The second argument is the age in minutes, shown here as "12 minutes ago".
		entry.Setup(first[0], 12);
		Assert.Equal("The King", entry.title.text);
		Assert.Equal("@king", entry.address.text);
		// The hashtag is wrapped in the hashtag colour (1, 0.5, 0), which is written as hex
		// FF7F00.
		Assert.Equal("The training grounds are open. Run, knight, run! [FF7F00]#FirstDay[-]", entry.message.text);
		Assert.Equal("12 minutes ago", entry.time.text);
		Assert.Same(kingAvatar, entry.avatarTexture.mainTexture);
		Assert.False(entry.retweetParent.activeSelf);
		Assert.False(entry.promotedTweet.activeSelf);

		entry.Setup(first[1], 3);
		// The name colour (0, 0.5, 1) becomes 007FFF around the mentioned name.
		Assert.Equal("Fresh swords at the armory for [007FFF]•King[-] and friends.", entry.message.text);
		Assert.True(entry.promotedTweet.activeSelf);
		// Smith has no avatar lookup entry, so the avatar is left empty.
		Assert.Null(entry.avatarTexture.mainTexture);

		// The first raven of sequence 1 is a retweet: the title shows the original author and
		// retweetedBy shows the King.
		entry.Setup(ravens.GetSequence(1)[0], 1);
		Assert.True(entry.retweetParent.activeSelf);
		Assert.Equal("The Princess", entry.title.text);
		Assert.Equal("The King", entry.retweetedBy.text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void RandomRavensComeFromTheLevelsBookWithoutRepeatsUntilItIsUsedUp() {
		RavenDatabase ravens = StartDatabase("en");
		// Draws 0 to 3 come from a two-message book. Each pair uses both messages once, so nothing
		// repeats until the book is used up, and then it starts again.
		string[] draws = Enumerable.Range(0, 4).Select(i => ravens.GetRandom(i).message).ToArray();
		string[] book1 = { "Jump twice, swing once. #Training", "Shields up for the spikes!" };
		Assert.Equal(book1, draws.Take(2).OrderBy(m => m));
		Assert.Equal(book1, draws.Skip(2).OrderBy(m => m));

		// Indices 4 through 16 draw from the Princess's book, 17 through 29 give a single message,
		// and 30 starts another.
		Assert.Equal("Princess", ravens.GetRandom(4).author);
		Assert.Equal("Princess", ravens.GetRandom(16).author);
		Assert.Equal("The castle gates creak at night.", ravens.GetRandom(17).message);
		Assert.Equal("The castle gates creak at night.", ravens.GetRandom(29).message);
		Assert.Equal("Lava is hot. Do not touch it. #Advice", ravens.GetRandom(30).message);
		// There is no sequence 9, so the lookup returns null.
		Assert.Null(ravens.GetSequence(9));
	}

	[Fact]
	public void AJapaneseDeviceReadsTheJapaneseRavensAndAvatars() {
		RavenDatabase ravens = StartDatabase("ja");
		Assert.StartsWith("訓練場", ravens.GetSequence(0)[0].message);
		Assert.Same(kingAvatarJa, ravens.GetAvatarTexture("King"));
	}
}
