using UnityEngine;

/// <summary>
/// Marks an armory row with the attach point of its item, so the tabs can show only the rows of
/// one attach point.
/// </summary>
public class ArmoryFilter : MonoBehaviour {
	private ItemDatabase.AttachPoint attachPoint = ItemDatabase.AttachPoint.None;

	public ItemDatabase.AttachPoint AttachPoint {
		get { return attachPoint; }
	}

	public void SetUp(ItemDatabase.AttachPoint point) {
		attachPoint = point;
	}
}
