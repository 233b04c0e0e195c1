using UnityEngine;

/// <summary>
/// A set of interchangeable sound clips, filled in the inspector. Each Play picks the next clip
/// (at random when randomOrder is set, otherwise in turn) and plays it through AudioManager, which
/// stays silent while sound effects are off.
/// </summary>
[System.Serializable]
public class AudioSet {
	public AudioClip[] clips;
	public bool randomOrder = true;
	public bool randomizePitch;
	// A positional sound (Play with a transform) is skipped when the listener is farther than this.
	public float maxDistance = 30f;

	private int nextIndex;

	/// <summary>
	/// The clip to play next, or null when the set is empty.
	/// </summary>
	public AudioClip GetNext() {
		if (clips == null || clips.Length == 0) {
			return null;
		}
		int index;
		if (randomOrder) {
			index = Random.Range(0, clips.Length);
		} else {
			index = nextIndex % clips.Length;
			nextIndex = index + 1;
		}
		return clips[index];
	}

	public void Play() {
		Play(null);
	}

	/// <summary>
	/// Plays at the transform's position, or without a position when source is null.
	/// </summary>
	public void Play(Transform source) {
		AudioClip clip = GetNext();
		if (clip == null) {
			return;
		}
		AudioManager manager = Singleton<AudioManager>.Instance;
		if (source != null) {
			if (manager.ListenerWithinRange(source, maxDistance)) {
				manager.PlayOneShot(clip, source.position, randomizePitch);
			}
		} else {
			manager.PlayOneShot(clip, randomizePitch);
		}
	}
}
