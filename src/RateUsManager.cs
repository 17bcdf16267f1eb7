using UnityEngine;

/// <summary>
/// Decides when the rate window is offered: after every fifth race result until the player has
/// rated the game, or at once when forced. The count and the answer are kept in PlayerPrefs.
/// </summary>
public static class RateUsManager
{
    private const string RatedKey = "RateUsRated";
    private const string ResultsKey = "RateUsResults";
    private const int ResultsBetweenAsks = 5;

    public static void TryToRate(bool force)
    {
        if (RateUsWindow.IsOpened)
            return;

        if (!force)
        {
            if (PlayerPrefs.GetInt(RatedKey, 0) == 1)
                return;

            int results = PlayerPrefs.GetInt(ResultsKey, 0) + 1;
            PlayerPrefs.SetInt(ResultsKey, results);
            if (results % ResultsBetweenAsks != 0)
                return;
        }

        // Only a rating stops the asking; closing the window leaves it for the next time.
        RateUsWindow.Show(() => PlayerPrefs.SetInt(RatedKey, 1), null);
    }
}
