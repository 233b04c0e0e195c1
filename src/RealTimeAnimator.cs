using UnityEngine;

/// <summary>
/// Meant to be used in the Results Screen/Level End screens, so that animations don't stop if
/// Time.timeScale == 0
/// </summary>
public class RealTimeAnimator : MonoBehaviour
{
	private float startTime = -1;

	private void Update()
	{
		// The first frame only records the start; later frames set the clip time to real elapsed
		// seconds.
		float currentTime = Time.realtimeSinceStartup;
		if(startTime < 0)
		{
			// Initialize at first frame
			startTime = currentTime;
		}
		else
		{
			float timeDiff = currentTime - startTime;

			// This will make it look as if the animation progressed faster
			animation[animation.clip.name].time = timeDiff;
		}
	}
}
