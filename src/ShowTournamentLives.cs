/*
 * Keeps a label showing the player's tournament lives, rewriting it only when the count read each
 * frame differs from the cached one.
 */
using UnityEngine;

public class ShowTournamentLives : MonoBehaviour
{
    public UILabel tournamentLivesLabel;

    private int amount;

    // Use this for initialization
    void Start()
    {
		amount = Singleton<InventoryManager>.Instance.GetTournamentLives();
		ShowAmount();
    }

    // Update is called once per frame
    void Update()
    {
        int lives = Singleton<InventoryManager>.Instance.GetTournamentLives();
		if(amount != lives)
		{
			amount = Singleton<InventoryManager>.Instance.GetTournamentLives();
			ShowAmount();
		}
    }
	
	void ShowAmount()
	{
        if (amount > 0)
        {
			// The format pads to at least two digits, so 5 shows as "05" and 1234 as "1,234".
			tournamentLivesLabel.text = amount.ToString("#,0#");
        }
        else
        {
            tournamentLivesLabel.text = "00";
        }
	}
}
