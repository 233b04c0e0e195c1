using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects: one-shots (with or without a position) and looping clips.
/// Nothing plays while sound effects are off; the setting is read from InventoryManager at start
/// and flipped by ToggleSound. Distances are measured from the scene's audio listener.
/// </summary>
public class AudioManager : Singleton<AudioManager> {
	private bool soundOn = true;
	private Transform listener;
	private List<AudioSource> oneShotSources = new List<AudioSource>();
	private Dictionary<AudioClip, AudioSource> loopingSources = new Dictionary<AudioClip, AudioSource>();

	void Awake() {
		soundOn = Singleton<InventoryManager>.Instance.GetSoundOn();
	}

	/// <summary>
	/// Flips sound effects on or off; looping clips are muted while off.
	/// </summary>
	public void ToggleSound() {
		soundOn = !soundOn;
		foreach (AudioSource source in loopingSources.Values) {
			if (source) {
				source.mute = !soundOn;
			}
		}
	}

	public void PlayOneShot(AudioClip clip, bool randomizePitch) {
		PlayOneShot(clip, transform.position, randomizePitch);
	}

	public void PlayOneShot(AudioClip clip, Vector3 position, bool randomizePitch) {
		if (!soundOn || clip == null) {
			return;
		}
		AudioSource source = null;
		for (int i = 0; i < oneShotSources.Count; i++) {
			if (!oneShotSources[i].isPlaying) {
				source = oneShotSources[i];
				break;
			}
		}
		if (source == null) {
			GameObject holder = new GameObject("One Shot Audio");
			holder.transform.parent = transform;
			source = holder.AddComponent<AudioSource>();
			source.playOnAwake = false;
			oneShotSources.Add(source);
		}
		source.transform.position = position;
		source.clip = clip;
		source.loop = false;
		source.pitch = randomizePitch ? Random.Range(0.9f, 1.1f) : 1f;
		source.Play();
	}

	public void PlayLooping(AudioClip clip) {
		if (clip == null) {
			return;
		}
		AudioSource source;
		if (!loopingSources.TryGetValue(clip, out source) || !source) {
			source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = clip;
			source.loop = true;
			loopingSources[clip] = source;
		}
		source.mute = !soundOn;
		if (!source.isPlaying) {
			source.Play();
		}
	}

	public void StopLooping(AudioClip clip) {
		AudioSource source;
		if (clip != null && loopingSources.TryGetValue(clip, out source)) {
			if (source) {
				source.Stop();
			}
		}
	}

	public bool IsLoopingPlaying(AudioClip clip) {
		AudioSource source;
		return clip != null && loopingSources.TryGetValue(clip, out source) && source && source.isPlaying;
	}

	/// <summary>
	/// Looks for the new scene's audio listener (the main camera when there is none).
	/// </summary>
	public void FindNewListener() {
		listener = null;
		AudioListener found = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		if (found) {
			listener = found.transform;
		} else if (Camera.main) {
			listener = Camera.main.transform;
		}
	}

	/// <summary>
	/// Squared distance from the listener; 0 when the scene has no listener.
	/// </summary>
	public float Distance2FromListener(Transform source) {
		if (listener == null) {
			FindNewListener();
		}
		if (listener == null) {
			return 0f;
		}
		return (source.position - listener.position).sqrMagnitude;
	}

	public bool ListenerWithinRange(Transform source, float maxDistance) {
		return Distance2FromListener(source) <= maxDistance * maxDistance;
	}
}
