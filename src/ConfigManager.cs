using UnityEngine;
using System.Collections.Generic;
using System;

using JsonFx.Json;

/// <summary>
/// Looks up values in registered overrides first, in order, then in the current config. The current
/// config comes from the server save, the cached file or the built-in base.
/// </summary>
public class ConfigManager : Singleton<ConfigManager> {

	public delegate void ConfigUpdatedEventHandler();

	public ConfigUpdatedEventHandler ConfigChangedEvent {
		get { return configChangedEvent; }
		set { configChangedEvent = value; }
	}
	/// <summary>
	/// Starts with an empty handler so Update can invoke it without a null check.
	/// </summary>
	private event ConfigUpdatedEventHandler configChangedEvent = delegate {  };

	// Debug force the config to only use local config
	public bool debugUseOnlyLocalBase = false;

	private Dictionary<string, object> currentConfig = null;
	private List<Dictionary<string, object>> overrideConfigs = new List<Dictionary<string, object>>();

	private bool configDirty = false;

	private static readonly string CONFIG_FILE_NAME = "config.bin";

	public bool HasValue(string key) {
		string stringValue = GetStringValue(key);
		return (stringValue != null);
	}

	public float GetValue(string key, float defaultValue) {
		float value = defaultValue;
		string stringValue = GetStringValue(key);
		if(stringValue != null) {
			// Throws FormatException when a stored value is not a number; only a missing key falls
			// back to the default.
			value = float.Parse(stringValue);
		}

		return value;
	}

	public int GetValue(string key, int defaultValue) {
		int value = defaultValue;
		string stringValue = GetStringValue(key);
		if(stringValue != null) {
			value = int.Parse(stringValue);
		}
		
		return value;
	}

	public string GetValue(string key, string defaultValue) {
		string value = defaultValue;
		string stringValue = GetStringValue(key);
		if(stringValue != null) {
			value = stringValue;
		}
		
		return value;
	}

	public bool GetValue(string key, bool defaultValue) {
		bool value = defaultValue;
		string stringValue = GetStringValue(key);
		if(stringValue != null) {
			value = bool.Parse(stringValue);
		}
		
		return value;
	}

	/// <summary>
	/// Replaces the current config and caches the raw JSON, so the next launch can start from it
	/// without a network. Listeners are told on the next Update.
	/// </summary>
	public void SaveConfig(string newConfig) {

		// Parse the config and store it
		JsonReader reader = new JsonReader(newConfig);
		currentConfig = reader.Deserialize<Dictionary<string, System.Object>>();

		// Save to disk as well
		BinaryBufferWriter writer = new EncryptedBinaryBufferWriter();
		writer.AddField("config", newConfig);
		byte[] buf = writer.Serialize();
		LocalStorage.Save(CONFIG_FILE_NAME, buf);

		configDirty = true;
	}

	public void RegisterConfigOverride(string newConfig) {
		// We're registering an additional config block, probably from a campaign
		// Parse the config and store it
		JsonReader reader = new JsonReader(newConfig);
		Dictionary<string, System.Object> newConfigDict = reader.Deserialize<Dictionary<string, System.Object>>();
		
		// Lookup stops at the first override that has the key, so earlier registrations take
		// precedence.
		overrideConfigs.Add(newConfigDict);

		Logger.Log("Got override: " + newConfig);
		configDirty = true;
	}

	// Use this for initialization
	void Awake () {

		// Load previous client version for startup in case no network available
		BinaryBufferReader reader = new EncryptedBinaryBufferReader(LocalStorage.Load(CONFIG_FILE_NAME));
		string config = reader.GetString("config", null);
		if(config != null) {
			JsonReader jsonReader = new JsonReader(config);
			currentConfig = jsonReader.Deserialize<Dictionary<string, System.Object>>();
		}

		// Load the default built into the client

		// OR if we had a null config (first time loading?)
		if(currentConfig == null || debugUseOnlyLocalBase) {
			string path = "Data/baseConfig";
			TextAsset txt = Resources.Load(path) as TextAsset;
			string newConfig = txt.text;
			JsonReader jsonReader = new JsonReader(newConfig);
			currentConfig = jsonReader.Deserialize<Dictionary<string, System.Object>>();
			
			// Save to disk as well
			BinaryBufferWriter writer = new EncryptedBinaryBufferWriter();
			writer.AddField("config", newConfig);
			byte[] buf = writer.Serialize();
			LocalStorage.Save(CONFIG_FILE_NAME, buf);
		}


		// Request a new one from the server
		if(!debugUseOnlyLocalBase) {
			Singleton<BackendInterface>.Instance.GetConfig();
		}

		// Marked dirty so listeners hear about the startup config on the first Update, even if the
		// server never answers.
		configDirty = true;
	}

	void Update() {
		if(configDirty) {
			// Deferring to Update means several changes in one frame raise a single event.
			configChangedEvent();
			configDirty = false;
		}
	}

	private string GetStringValue(string key) {
		string value = null;

		// First check the override configs
		System.Object o = null;
		for(int i=0; i<overrideConfigs.Count && o == null; i++) {
			Dictionary<string, System.Object> dict = overrideConfigs[i];
			o = WalkHierarchy(key, dict);
		}

		// No overrides found, then check normal config
		if(o == null) {
			o = WalkHierarchy(key, currentConfig);
		}

		if(o != null) {
			// Every value is returned as a string and re-parsed by the typed getters. A key naming
			// a nested object yields the object's type name.
			value = o.ToString();
		}

		return value;
	}

	private System.Object WalkHierarchy(string key, Dictionary<string, System.Object> root) {
		System.Object o = null;
		// Dotted keys walk nested objects: "a.b.c" reads c inside b inside a. A missing or
		// non-object segment gives null.
		int period = key.IndexOf(".");
		if(period != -1) {
			string firstKey = key.Substring(0, period);
			System.Object newRoot = null;
			if(root.TryGetValue(firstKey, out newRoot) && (newRoot != null && newRoot is Dictionary<string, System.Object>)) {
				Dictionary<string, System.Object> subRoot = (Dictionary<string, System.Object>)newRoot;
				string newKey = key.Substring(period+1);
				o = WalkHierarchy(newKey, subRoot);
			}
		}
		else {
			// Last level, just grab the object
			root.TryGetValue(key, out o);
		}
		return o;
	}
}
