using UnityEngine;

/// <summary>
/// A positional looping sound on this object's AudioSource. Of all controllers playing the same
/// clip, only the one closest to the listener (and within MaxDistance) plays, as
/// LoopingAudioRegistry decides. FadeIn and FadeOut ramp its volume over fadeTime seconds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour {
	public float maxDistance = 30f;
	public float fadeTime = 0.5f;
	public float volume = 1f;
	public bool startFadedOut = false;

	private AudioSource source;
	private float fade = 1f;
	private float fadeTarget = 1f;

	public float MaxDistance {
		get { return maxDistance; }
	}

	void Awake() {
		source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.loop = true;
		source.playOnAwake = false;
		if (startFadedOut) {
			fade = 0f;
			fadeTarget = 0f;
		}
	}

	public void FadeIn() {
		fadeTarget = 1f;
	}

	public void FadeOut() {
		fadeTarget = 0f;
	}

	void Update() {
		if (source.clip == null) {
			return;
		}
		fade = fadeTime > 0f ? Mathf.MoveTowards(fade, fadeTarget, Time.deltaTime / fadeTime) : fadeTarget;
		source.volume = volume * fade;
		bool soundOn = Singleton<InventoryManager>.Instance.GetSoundOn();
		bool play = soundOn && fade > 0f && Singleton<LoopingAudioRegistry>.Instance.IsClosest(source.clip, this);
		if (play && !source.isPlaying) {
			source.Play();
		} else if (!play && source.isPlaying) {
			source.Stop();
		}
	}

	void OnDisable() {
		if (source != null && source.clip != null && Singleton<LoopingAudioRegistry>.Exists) {
			source.Stop();
			Singleton<LoopingAudioRegistry>.Instance.ControllerRemoved(source.clip, this);
		}
	}
}
