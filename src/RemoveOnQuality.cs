using UnityEngine;

/// <summary>
/// Prevent this GameObject from appearing in the scene if the game is at a
/// specified quality level.
/// </summary>
public class RemoveOnQuality : CheckpointBehavior
{
	public QualityControlManager.DeviceQuality qualityToRemoveFrom;

	private bool removed = false;

	void Awake()
	{
		QualityControlManager.DeviceQuality level = Singleton<QualityControlManager>.Instance.Quality;
		
		// Removal applies to the matching quality, and a Low setting also removes the object on
		// Medium devices.
		if(qualityToRemoveFrom == level)
		{
			gameObject.SetActive(false);
			
			removed = true;
		}
        else if(qualityToRemoveFrom == QualityControlManager.DeviceQuality.Low && level == QualityControlManager.DeviceQuality.Medium)
		{
			gameObject.SetActive(false);
			
			removed = true;
		}
	}

	public override void SaveState()
	{
		// No state to save
	}

	/// <summary>
	/// A removed object is disabled again after a checkpoint restore so it stays hidden.
	/// </summary>
	public override void RestoreState()
	{
		if(removed == true)
		{
			gameObject.SetActive(false);
		}
	}
}
