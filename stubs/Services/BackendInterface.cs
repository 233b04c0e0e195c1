// Stand-in for the game's backend server: no network. It answers the config request with the
// config shipped in Data/baseConfig, finishes its first state sync on its first frame, and keeps
// assigned aliases in memory.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackendInterface : Singleton<BackendInterface> {
	public enum AliasType {
		GooglePlus,
		GameCircle
	}

	private bool firstSyncComplete;
	private Dictionary<AliasType, string> aliases = new Dictionary<AliasType, string>();

	void Start() {
		firstSyncComplete = true;
	}

	public bool FirstSyncComplete {
		get { return firstSyncComplete; }
	}

	public IEnumerator WaitForFirstStateSync() {
		while (!firstSyncComplete) {
			yield return null;
		}
	}

	/// <summary>
	/// The server's config reaches ConfigManager.SaveConfig on the next frame.
	/// </summary>
	public void GetConfig() {
		StartCoroutine(SendConfig());
	}

	private IEnumerator SendConfig() {
		yield return null;
		TextAsset config = Resources.Load("Data/baseConfig") as TextAsset;
		if (config != null) {
			Singleton<ConfigManager>.Instance.SaveConfig(config.text);
		}
	}

	public void ClearGameState() {
		Logger.Log("Backend: game state cleared.");
		aliases.Clear();
	}

	public bool CanAssignAlias() {
		return firstSyncComplete;
	}

	public void AssignAlias(AliasType type, string id, string secret) {
		Logger.Log("Backend: alias " + type + " = " + id);
		aliases[type] = id;
	}

	/// <summary>The alias assigned for the type, null if none.</summary>
	public string GetAlias(AliasType type) {
		string id;
		return aliases.TryGetValue(type, out id) ? id : null;
	}
}
