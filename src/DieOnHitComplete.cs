/*
 * Removes its own object through the checkpoint registry when a hit completes, whatever the flag
 * says.
 */
using UnityEngine;

public class DieOnHitComplete : MonoBehaviour
{

	public void HitComplete (bool otherTookHit)
	{
		Singleton<CheckpointRegistry>.Instance.DestroyObject (gameObject);
	}
}
