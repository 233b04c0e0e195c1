/*
 * Shows a collected count in a label, either alone or as "current/total", with the total stored by
 * SetTotalCollects.
 */
using UnityEngine;

public class ObjectiveHUDParams : MonoBehaviour
{
	public UILabel objectiveText;
	
	int total = 0;
	public void UpdateCollected(int current, bool showTotal)
	{
		if(showTotal)
		{
			// The "#,#" format renders zero as an empty string, which is why zero is written as a
			// literal "0".
			if(current == 0)
			{
				objectiveText.text = "0/" + total.ToString("#,#");
			}
			else
			{
				objectiveText.text = current.ToString("#,#") + "/" + total.ToString("#,#");
			}
		}
		else
		{
			if(current == 0)
			{
				objectiveText.text = "0";
			}
			else
			{
				objectiveText.text = current.ToString("#,#");
			}
		}
	}
	
	public void SetTotalCollects(int theTotal, bool showTotal)
	{
		if(showTotal)
		{
			// The total is stored only when showTotal is true; otherwise UpdateCollected keeps the
			// earlier value.
			total = theTotal;
			objectiveText.text = "0/" + theTotal.ToString("#,#");
		}
		else
		{
			objectiveText.text = "0";
		}
	}
	
	public void HitBowling(bool strike, Transform pos)
	{
	}
}
