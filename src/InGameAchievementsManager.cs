using System.Collections.Generic;

/// <summary>
/// The achievements, one item for each entry of PriceConfig, and the state of the race being
/// played that single-run achievements would look at (a bomb hit, a rocket fired).
/// </summary>
public class InGameAchievementsManager
{
    private static InGameAchievementsManager _instance;

    public static InGameAchievementsManager Instance
    {
        get { return _instance ?? (_instance = new InGameAchievementsManager()); }
    }

    public List<AchievementItem> achievements = new List<AchievementItem>();

    public bool gotBomb;
    public bool usedRocket;

    private InGameAchievementsManager()
    {
        foreach (var value in PriceConfig.instance.achievements.achievementsList)
        {
            achievements.Add(new AchievementItem(value));
        }
    }

    /// <summary>
    /// A race starts with a clean run: no bomb hit, no rocket fired.
    /// </summary>
    public void SetupSingleRunAchievementsOnLevelStart()
    {
        gotBomb = false;
        usedRocket = false;
    }

    /// <summary>
    /// Called every race frame with the distance driven. Every achievement PriceConfig lists is
    /// counted by the code that sees the event, and none depends on the run's conditions, so there
    /// is nothing to update here.
    /// </summary>
    public void UpdateConditionalAchievements(float distance)
    {
    }
}
