/*
 * Drives ConfigManager and VersionManager through the engine host: a first start on an empty save
 * folder, a later start from the cached config.bin, in-memory overrides, typed lookups by dotted
 * key, and the version check that compares the build's code with the config's version. Changes are
 * counted through ConfigChangedEvent. In these tests it fires while frames run, not when a config
 * is registered, so each step runs frames explicitly before counting. A final test gathers every
 * key the data files hand to the language files and checks both translations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using Xunit;

public class ConfigTests {
	/// <summary>
	/// Subscribes only after booting, so a change raised during boot itself is not counted; the
	/// first assertion expects 0 changes.
	/// </summary>
	static ConfigManager StartConfig(string save, Action onChanged) {
		Host.Boot(save);
		ConfigManager config = Singleton<ConfigManager>.Instance;
		config.ConfigChangedEvent += () => onChanged();
		return config;
	}

	[Fact]
	public void FirstRunLoadsTheBaseAsksTheServerAndCachesWhatItAnswers() {
		string save = Host.NewSaveFolder();
		int changes = 0;
		ConfigManager config = StartConfig(save, () => changes++);
		// Boot has already written the cache. Deleting it lets the frame below prove that the
		// server's answer is written again.
		string cache = Path.Combine(save, "config.bin");
		Assert.True(File.Exists(cache));
		File.Delete(cache);
		Assert.Equal(0, changes);

		// The server answers within the first frame, after the startup config was told.
		EngineHost.RunFrame();
		// One frame brings the server config: exactly one change, a fresh cache and its values.
		Assert.Equal(1, changes);
		Assert.True(File.Exists(cache));
		Assert.Equal(1, config.GetValue("version", 0));
		Assert.Equal(50, config.GetValue("progression.tournament.rewardTier1", 0));
		Assert.Equal("HeadScratcher", config.GetValue("progression.lastFreeLevel", "none"));
		// A missing leaf, or a dotted path into a missing block, returns the caller's default.
		Assert.Equal(7, config.GetValue("progression.noSuchKey", 7));
		Assert.Equal(7, config.GetValue("noSuchBlock.tournament", 7));

		// Two more frames add exactly one change.
		EngineHost.RunFrames(2);
		Assert.Equal(2, changes);

		// The override is seen by lookups at once, but its change event waits for the next frame:
		// the count stays 2, becomes 3 after one frame and stays 3 after another. Keys the
		// override lacks, such as unlockGame.tournamentAward (15), still come from the config
		// beneath.
		config.RegisterConfigOverride("{\"unlockGame\": {\"noteAward\": 250}, \"sale\": true, \"ratio\": 0.5}");
		Assert.Equal(250, config.GetValue("unlockGame.noteAward", 0));
		Assert.Equal(15, config.GetValue("unlockGame.tournamentAward", 0));
		Assert.True(config.GetValue("sale", false));
		Assert.Equal(0.5f, config.GetValue("ratio", 0f));
		Assert.Equal(2, changes);
		EngineHost.RunFrame();
		Assert.Equal(3, changes);
		EngineHost.RunFrame();
		Assert.Equal(3, changes);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheNextLaunchStartsFromTheCachedConfigUntilTheServerAnswers() {
		string save = Host.NewSaveFolder();
		// The first start saves a config to the cache, and the second start reads it back before
		// any frame runs.
		StartConfig(save, () => { }).SaveConfig("{\"version\": 9, \"tournament\": {\"maxDailyReward\": 3}}");

		ConfigManager config = StartConfig(save, () => { });
		Assert.Equal(9, config.GetValue("version", 0));
		Assert.Equal(3, config.GetValue("tournament.maxDailyReward", 0));
		Assert.False(config.HasValue("unlockGame.noteAward"));
		// Two frames let the server config replace the cached one: version returns to 1 and the
		// key missing from the cache appears.
		EngineHost.RunFrames(2);
		Assert.Equal(1, config.GetValue("version", 0));
		Assert.True(config.HasValue("unlockGame.noteAward"));

		// A damaged cache reads as none: the base config is used.
		File.WriteAllBytes(Path.Combine(save, "config.bin"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
		config = StartConfig(save, () => { });
		Assert.Equal(1, config.GetValue("version", 0));
	}

	[Fact]
	public void EarlierOverridesWinAndStoredValuesAreParsedByTheAskedType() {
		ConfigManager config = StartConfig(Host.NewSaveFolder(), () => { });
		// When two overrides both name version, the first registered wins (4, not 5), while a key
		// only the later one holds (noteAward 2) still shows through.
		config.RegisterConfigOverride("{\"version\": 4, \"tournament\": {\"maxDailyReward\": \"many\"}}");
		config.RegisterConfigOverride("{\"version\": 5, \"unlockGame\": {\"noteAward\": 2}}");
		Assert.Equal(4, config.GetValue("version", 0));
		Assert.Equal(2, config.GetValue("unlockGame.noteAward", 0));
		// The stored string comes back for a string default, but the same value asked as an int
		// throws FormatException, and so does the int version asked as a bool.
		Assert.Equal("many", config.GetValue("tournament.maxDailyReward", "few"));
		Assert.Throws<FormatException>(() => config.GetValue("tournament.maxDailyReward", 10));
		Assert.Throws<FormatException>(() => config.GetValue("version", false));
		// A dotted key through a plain value finds nothing.
		Assert.Equal(-1, config.GetValue("version.major", -1));
	}

	/// <summary>
	/// The object stays inactive while the two text assets are set, so the component cannot wake
	/// before they exist. The version string is "1.0." plus the code, so code "1" gives "1.0.1".
	/// </summary>
	static VersionManager StartVersion(string code) {
		Host.Boot();
		GameObject go = new GameObject("Version");
		go.SetActive(false);
		VersionManager version = go.AddComponent<VersionManager>();
		version.versionCodeFile = new TextAsset(code);
		version.versionStringFile = new TextAsset("1.0." + code);
		go.SetActive(true);
		return version;
	}

	[Fact]
	public void OnlyAHigherConfigVersionCountsAsNew() {
		VersionManager version = StartVersion("1");
		Assert.Equal(1, version.Version);
		Assert.Equal("1.0.1", version.VersionString);
		Assert.False(version.NewVersionAvailable);
		// A config version of 2 above build 1 is noticed only after a frame runs.
		Singleton<ConfigManager>.Instance.RegisterConfigOverride("{\"version\": 2}");
		Assert.False(version.NewVersionAvailable);
		EngineHost.RunFrame();
		Assert.True(version.NewVersionAvailable);

		// An older build learns of the new version from the shipped config; a config without a
		// version never says out of date.
		version = StartVersion("0");
		EngineHost.RunFrame();
		Assert.True(version.NewVersionAvailable);
		// A saved config with no version clears the flag after the next frame.
		Singleton<ConfigManager>.Instance.SaveConfig("{\"tournament\": {}}");
		EngineHost.RunFrame();
		Assert.False(version.NewVersionAvailable);
		Assert.Empty(EngineHost.Errors);
	}

	// The titles of the levels played, the armory's item names and descriptions, the mail's fields
	// and the ravens' senders and retweeters are keys into the language files.
	[Fact]
	public void BothLanguageFilesHoldEveryKeyTheDataFilesHandOn() {
		Host.Boot();
		// Keys start as the names of gameplay levels. Each item with a real attach point that is
		// shown in the store then adds its name and its name plus "Description".
		List<string> keys = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames().Where(Singleton<GameProgression>.Instance.IsGameplayLevel).ToList();
		foreach (string name in Singleton<ItemDatabase>.Instance.GetItemNames()) {
			ItemDatabase.ItemInfo.AttachInfo attach = Singleton<ItemDatabase>.Instance.Get(name).attachInfo;
			if (attach != null && attach.attachPoint != ItemDatabase.AttachPoint.None && attach.includeInStore) {
				keys.AddRange(new[] { name, name + "Description" });
			}
		}
		string mail = Resources.Load<TextAsset>("Data/email").text;
		// Each mail adds its from, subject and body as keys.
		foreach (EmailManager.EmailInfo email in new JsonReader(mail).Deserialize<EmailManager.EmailCollection>().emails) {
			keys.AddRange(new[] { email.from, email.subject, email.body });
		}
		foreach (string file in new[] { "Data/ravens", "Data/ravens_ja" }) {
			string text = Resources.Load<TextAsset>(file).text;
			// Each raven file maps to arrays of ravens. Each author gives a RavenName and a
			// RavenAddress key, and a non-empty retweetedBy adds its own RavenName key.
			foreach (RavenDatabase.RavenInfo raven in new JsonReader(text).Deserialize<Dictionary<string, RavenDatabase.RavenInfo[]>>().Values.SelectMany(r => r)) {
				keys.AddRange(new[] { "RavenName" + raven.author, "RavenAddress" + raven.author });
				if (raven.retweetedBy != "") {
					keys.Add("RavenName" + raven.retweetedBy);
				}
			}
		}
		// An empty key list would pass the check below vacuously, so a known level name must be
		// present.
		Assert.Contains("HeadScratcher", keys);
		foreach (string language in new[] { "English", "Japanese" }) {
			Localization.Load(Resources.Load<TextAsset>("Localization/" + language));
			// A key counts as translated when Localize returns something other than the key
			// itself.
			Assert.All(keys, k => Assert.NotEqual(k, Localization.Localize(k)));
		}
	}
}
