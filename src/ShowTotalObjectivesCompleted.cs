using UnityEngine;

// Display the number of completed objectives out of the total.
public class ShowTotalObjectivesCompleted : MonoBehaviour
{
	// Reference to the UILabel to be updated with the amount.
	public UILabel label;
	
	/// <summary>
	/// Starting at -1 makes the label update on the first frame, even when zero objectives are
	/// complete.
	/// </summary>
	private int objectivesComplete = -1;
	
	// Set the UILabel.
	void Update()
	{
		if( objectivesComplete != Singleton<ObjectivesManager>.Instance.ObjectivesComplete )
		{
			objectivesComplete = Singleton<ObjectivesManager>.Instance.ObjectivesComplete;
			label.text = objectivesComplete.ToString() + "/" + Singleton<ObjectivesManager>.Instance.ObjectivesCount;
		}
	}
}
