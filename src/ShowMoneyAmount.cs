using UnityEngine;

// Display the amount of money the player currently has.
public class ShowMoneyAmount : MonoBehaviour
{
	// Reference to the UILabel to be updated with the money.
	public UILabel label;
	
	// Set the UILabel.
	void Update()
	{
		int wallet = Singleton<InventoryManager>.Instance.GetWallet();
		
		// The "#,#" format gives an empty string for zero, so zero is written out directly.
		if(0 == wallet)
		{
			label.text = "0";
		}
		else
		{
			label.text = wallet.ToString("#,#");
		}

	}
}
