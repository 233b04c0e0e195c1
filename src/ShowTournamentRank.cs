using UnityEngine;

// Show the player their Google Play tournament rank.
public class ShowTournamentRank : MonoBehaviour
{
    // Reference to the UILabel to be updated with the amount.
    public UILabel rankLabel;

    // Update is called once per frame
    void Update()
    {
		// Signed-out players see "--" instead of a rank.
		if(!PlatformTools.Instance.GetSignedIn())
		{
			rankLabel.text = "--";
		}
		else
		{
       		rankLabel.text = Singleton<TournamentManager>.Instance.Rank;
		}
    }
}
