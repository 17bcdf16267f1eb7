/// <summary>
/// One achievement as the achievements list shows it: PriceConfig gives its name, text, goal and
/// reward; the counter of the same name in Progress.achievements gives how far the player is.
/// </summary>
public class AchievementItem
{
    public enum AchievementStatus
    {
        Opened,
        Completed,
        Claimed
    }

    private readonly PriceConfig.Achievements.AchievementValue _config;

    public AchievementItem(PriceConfig.Achievements.AchievementValue config)
    {
        _config = config;
    }

    public string realName
    {
        get { return _config.fullName; }
    }

    public string description
    {
        get { return _config.description; }
    }

    public int reward
    {
        get { return _config.reward; }
    }

    /// <summary>
    /// Read from the current progress on each use, so a reset progress is seen at once.
    /// </summary>
    private Progress.Counter Counter
    {
        get { return (Progress.Counter)typeof(Progress.Achievements).GetField(_config.name).GetValue(Progress.achievements); }
    }

    public AchievementStatus statusOfAchievement
    {
        get
        {
            if (Counter.isClaimed)
                return AchievementStatus.Claimed;
            return Counter.counter >= _config.value ? AchievementStatus.Completed : AchievementStatus.Opened;
        }
    }

    /// <summary>
    /// Percent of the goal reached, at most 100.
    /// </summary>
    public int GetProgress()
    {
        return (int)UnityEngine.Mathf.Min(100f, Counter.counter * 100f / _config.value);
    }

    public void OnRewardClaimed()
    {
        Counter.isClaimed = true;
    }
}
