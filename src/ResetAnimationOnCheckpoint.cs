/*
 * On checkpoint restore, rewinds every currently playing child Animation to the start of its
 * default clip; animations that are stopped are left as they are.
 */
using UnityEngine;

public class ResetAnimationOnCheckpoint : CheckpointBehavior 
{
	public override void SaveState()
	{
		// No saved state (information wise)
	}

	public override void RestoreState()
	{
		Animation[] animations = GetComponentsInChildren<Animation>();

		for(int i = 0; i < animations.Length; i++)
		{
			if(animations[i].isPlaying == true)
			{
				animations[i][animations[i].clip.name].normalizedTime = 0.0f;
			}
		}
	}
}
