using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window at the end of a race: the coins earned for kills, distance and pickups, their sum,
/// the day, the best distance when it was beaten, and the friends' leaderboard, whose rows Init
/// builds before the window first shows.
/// </summary>
public class GUIResultView : MonoBehaviour
{
    [SerializeField] private Text _enemyText;
    [SerializeField] private Text _distanceText;
    [SerializeField] private Text _collectedText;
    [SerializeField] private Text _totalText;
    [SerializeField] private Text _daysText;
    [SerializeField] private GameObject _bestDistance;
    [SerializeField] private Text _bestDistanceText;
    [SerializeField] private FacebookResultPanel _friendsPanel;

    public void Init()
    {
        _bestDistance.SetActive(false);
        _friendsPanel.Init();
        HideWindow();
    }

    public void ShowWindow()
    {
        gameObject.SetActive(true);
    }

    public void HideWindow()
    {
        gameObject.SetActive(false);
    }

    public void SetResultPayment(int enemy, int distance, int collected, int days)
    {
        _enemyText.text = enemy.ToString();
        _distanceText.text = distance.ToString();
        _collectedText.text = collected.ToString();
        _totalText.text = (enemy + distance + collected).ToString();
        _daysText.text = days.ToString();
    }

    public void SetBestDistance()
    {
        _bestDistance.SetActive(true);
        _bestDistanceText.text = Progress.statistics.distanceMaxReached + " m";
    }

    /// <summary>Plays the "sent" animation of a friend's row once a gift went to that friend.</summary>
    public static void OnBtnSendClick(Transform item)
    {
        var animation = item.GetComponent<Animation>();
        if (animation != null)
            animation.Play();
    }
}
