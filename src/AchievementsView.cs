/*
 * Builds and orders the achievements list screen. Each time it is enabled it destroys the rows it
 * made before, creates one AchievementContainer from the template for each achievement in
 * InGameAchievementsManager, hides the template and sorts. Sorting puts opened achievements first,
 * ordered by progress, then completed ones, then claimed ones, and applies that order through
 * sibling indices under the content transform. Closing finds the object named AchievementsRoot and
 * deactivates it, which also fires OnDisable and removes the close listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsView : MonoBehaviour
{
    [SerializeField]
    private AchievementContainer _containerPrefab;

    [SerializeField]
    private Transform _contentTransform;

    [SerializeField]
    private Button _closeButton;

    public List<AchievementContainer> achievementContainers;

    private List<AchievementContainer> _containers = new List<AchievementContainer>();

    private void OnEnable()
    {
        _closeButton.onClick.AddListener(OnCloseClick);
        Setup();
    }

    private void OnCloseClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        CloseGame();
    }

    private void OnDisable()
    {
        _closeButton.onClick.RemoveAllListeners();
    }

    private void Update()
    {
    }

    private void Setup()
    {
        // Rows from the previous opening are destroyed so reopening does not stack duplicates;
        // entries that are already destroyed compare equal to null and are skipped.
        foreach (AchievementContainer oldContainer in achievementContainers)
        {
            if (oldContainer != null)
                UnityEngine.Object.Destroy(oldContainer.gameObject);
        }
        achievementContainers.Clear();
        foreach (AchievementItem achievement in InGameAchievementsManager.Instance.achievements)
        {
            AchievementContainer component = UnityEngine.Object.Instantiate(_containerPrefab.gameObject).GetComponent<AchievementContainer>();
            component.transform.SetParent(_contentTransform);
            // SetParent keeps the world scale by default, so the template's local scale is copied
            // back to match the other rows.
            component.transform.localScale = _containerPrefab.transform.localScale;
            // The template is inactive after the first setup, so clones start inactive and must be
            // switched on here.
            component.gameObject.SetActive(value: true);
            component.Init(achievement);
            achievementContainers.Add(component);
        }
        _containerPrefab.gameObject.SetActive(value: false);
        SortContainers();
    }

    public void SortContainers()
    {
        List<AchievementContainer> sorted = new List<AchievementContainer>();
        // Only opened rows are ranked by progress through CompareTo; completed and claimed rows
        // keep their list order within their groups.
        List<AchievementContainer> opened = achievementContainers.FindAll((AchievementContainer item) => (item.currentAchievement.statusOfAchievement == AchievementItem.AchievementStatus.Opened));
        List<AchievementContainer> completed = achievementContainers.FindAll((AchievementContainer item) => (item.currentAchievement.statusOfAchievement == AchievementItem.AchievementStatus.Completed));
        List<AchievementContainer> claimed = achievementContainers.FindAll((AchievementContainer item) => (item.currentAchievement.statusOfAchievement == AchievementItem.AchievementStatus.Claimed));
        opened.Sort();
        sorted.AddRange(opened);
        sorted.AddRange(completed);
        sorted.AddRange(claimed);
        for (int i = 0; i < sorted.Count; i++)
        {
            // Sibling index sets the drawing and layout order under the content transform, so
            // index 0 is shown first.
            sorted[i].transform.SetSiblingIndex(i);
        }
        _containers.Clear();
        _containers = new List<AchievementContainer>();
        _containers.AddRange(sorted);
    }

    public void CloseGame()
    {
        GameObject achievementsRoot = GameObject.Find("AchievementsRoot");
        if ((bool)achievementsRoot)
            achievementsRoot.SetActive(false);
    }
}
