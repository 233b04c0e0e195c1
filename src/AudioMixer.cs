using UnityEngine;

/// <summary>
/// The music player MusicController adds to itself. It plays one looping clip, and can start and
/// stop it at once or with a fade of FadeSpeed volume per second (in real time, so fades also run
/// while the game is paused).
/// </summary>
public class AudioMixer : MonoBehaviour {
	public enum PlayMode {
		Immediate,
		Fade
	}

	private float fadeSpeed = 1f;
	private AudioSource source;
	private float targetVolume = 1f;
	private bool paused;

	public float FadeSpeed {
		get { return fadeSpeed; }
		set { fadeSpeed = value; }
	}

	void Awake() {
		source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
		source.ignoreListenerPause = true;
	}

	public void PlayLooping(AudioClip clip, PlayMode mode) {
		source.Stop();
		source.clip = clip;
		source.loop = true;
		targetVolume = 1f;
		source.volume = mode == PlayMode.Immediate ? 1f : 0f;
		if (!paused) {
			source.Play();
		}
	}

	public void Stop(PlayMode mode) {
		targetVolume = 0f;
		if (mode == PlayMode.Immediate || fadeSpeed <= 0f) {
			source.volume = 0f;
			source.Stop();
		}
	}

	public void Pause() {
		paused = true;
		source.Pause();
	}

	/// <summary>
	/// Carries on from where Pause stopped.
	/// </summary>
	public void Resume() {
		if (paused) {
			paused = false;
			if (source.clip != null && targetVolume > 0f) {
				float time = source.time;
				source.Play();
				source.time = time;
			}
		}
	}

	void Update() {
		if (paused || !source.isPlaying) {
			return;
		}
		source.volume = Mathf.MoveTowards(source.volume, targetVolume, fadeSpeed * Time.unscaledDeltaTime);
		if (targetVolume <= 0f && source.volume <= 0f) {
			source.Stop();
		}
	}
}
