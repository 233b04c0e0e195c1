/*
 * When enabled, fills a label with either the last tournament score, plus a new-record marker, or
 * the greater of the stored high score and the last score; a last-score label with no score yet
 * shows "--".
 */
using UnityEngine;

public class ShowTournamentScore : MonoBehaviour
{
    public enum ScoreType
    {
        LastScore,
        BestScore,
    };

    public UILabel tournamentScoreLabel;
    public GameObject newRecord;
    public ScoreType scoreType;

	// Use this for initialization
	void OnEnable()
	{
		if (tournamentScoreLabel != null)
		{
			long highScore = Singleton<InventoryManager>.Instance.GetTournamentHighScore();
			// With no score yet, the last score counts as 0, so a best-score label shows only the
			// high score.
			long lastScore = Singleton<TournamentManager>.Instance.HasScore ? Singleton<TournamentManager>.Instance.LastScore : 0;
            if ((scoreType == ScoreType.LastScore && Singleton<TournamentManager>.Instance.HasScore))
            {
                if (lastScore > 0)
                {
                    // This format prints nothing for 0, which is why 0 and below take the explicit
                    // "0" branch.
                    tournamentScoreLabel.text = lastScore.ToString("#,#.##");
                }
                else
                {
                    tournamentScoreLabel.text = "0";
                }

                if (newRecord != null)
                {
                    // Only a strictly higher score shows the marker; a score equal to the stored
                    // high score hides it.
                    if (lastScore > highScore)
                    {
                        newRecord.SetActive(true);
                    }
                    else
                    {
                        newRecord.SetActive(false);
                    }
                }
            }
            else if (scoreType == ScoreType.BestScore)
            {
                long greatestScore = highScore > lastScore ? highScore : lastScore;
                if (greatestScore > 0)
                {
                    tournamentScoreLabel.text = greatestScore.ToString("#,#.##");
                }
                else
                {
                    tournamentScoreLabel.text = "0";
                }
            }
            else
			{
				tournamentScoreLabel.text = "--";
			}
		}
	}
}
