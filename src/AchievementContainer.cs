/*
 * Drives one row of the achievements list for a single AchievementItem. Init copies the name and
 * description, hides all three status panels, shows the icon child matching the achievement and
 * then the panel for its current status. The claim button, wired in OnEnable and unwired in
 * OnDisable, adds the reward to the game currency, marks the item claimed, redraws this row and
 * asks the owning AchievementsView to reorder all rows. CompareTo ranks rows by progress, highest
 * first, for that reordering.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementContainer : MonoBehaviour, IComparable<AchievementContainer>
{
    [SerializeField]
    private AchievementsView _achievementsView;

    [SerializeField]
    private Transform _typeOfAchievementsTransform;

    [SerializeField]
    private Transform _openedAchievementTransform;

    [SerializeField]
    private Transform _completedAchievementTransform;

    [SerializeField]
    private Transform _claimedAchievementTransform;

    [SerializeField]
    private Text _textAchievementName;

    [SerializeField]
    private Text _textAchievementReward;

    [SerializeField]
    private Text _textAchievementProgress;

    [SerializeField]
    private Text _textAchievementDescription;

    [SerializeField]
    private Button _btnClaimReward;

    /// <summary>
    /// Init(null) keeps this value, so it must already be set before any call without an argument,
    /// such as the one the claim handler makes.
    /// </summary>
    public AchievementItem currentAchievement;

    private void OnEnable()
    {
        _btnClaimReward.onClick.AddListener(OnBtnClaimRewardClick);
    }

    private void OnBtnClaimRewardClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        // The order matters: currency is credited before the item changes status, the row is
        // redrawn from that new status, and only then is the list re-sorted so the row moves to
        // its new group.
        Progress.game.currency += currentAchievement.reward;
        currentAchievement.OnRewardClaimed();
        Init();
        _achievementsView.SortContainers();
    }

    private void OnDisable()
    {
        _btnClaimReward.onClick.RemoveAllListeners();
    }

    private void Update()
    {
    }

    internal void Init(AchievementItem achievement = null)
    {
        if (achievement != null)
        {
            currentAchievement = achievement;
        }
        BasicSetupForAchievement();
        // A status other than these three leaves every status panel hidden after the basic setup.
        switch (currentAchievement.statusOfAchievement)
        {
            case AchievementItem.AchievementStatus.Opened:
                SetupOpenedAchievement();
                break;
            case AchievementItem.AchievementStatus.Completed:
                SetupCompletedAchievement();
                break;
            case AchievementItem.AchievementStatus.Claimed:
                SetupClaimedAchievement();
                break;
        }
    }

    private void BasicSetupForAchievement()
    {
        _openedAchievementTransform.gameObject.SetActive(false);
        _completedAchievementTransform.gameObject.SetActive(false);
        _claimedAchievementTransform.gameObject.SetActive(false);
        _textAchievementName.text = currentAchievement.realName;
        _textAchievementDescription.text = currentAchievement.description;
        AdvertWrapper.mLog(currentAchievement.realName+"--"+ currentAchievement.description);
        // Only the child whose GameObject name equals realName stays active; if no child matches,
        // every icon is hidden.
        for (int i = 0; i < _typeOfAchievementsTransform.childCount; i++)
        {
            Transform child = _typeOfAchievementsTransform.GetChild(i);
            child.gameObject.SetActive(child.name == currentAchievement.realName);
        }
    }

    private void SetupOpenedAchievement()
    {
        _openedAchievementTransform.gameObject.SetActive(true);
        _textAchievementReward.text = currentAchievement.reward.ToString();
        _textAchievementProgress.text = currentAchievement.GetProgress().ToString()+" %";
    }

    private void SetupCompletedAchievement()
    {
        _completedAchievementTransform.gameObject.SetActive(true);
    }

    private void SetupClaimedAchievement()
    {
        _claimedAchievementTransform.gameObject.SetActive(true);
    }

    public int CompareTo(AchievementContainer otherContainer)
    {
        // Compares the other row against this one, so higher progress sorts first: with this at 40
        // and the other at 75, 75.CompareTo(40) is positive and this row goes after it.
        return otherContainer.currentAchievement.GetProgress().CompareTo(currentAchievement.GetProgress());
    }
}
