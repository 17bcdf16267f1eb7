/*
 * Holds the upgrade panel's UI references and wires its buttons to a NewGarageUpgradesModel found
 * in the scene. On enable it initialises the model with itself, refreshes prices and progress and
 * attaches click listeners, and on disable it removes them. Open shows the panel and hands the
 * current car to the model before re-initialising and refreshing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewGarageUpgradesView : MonoBehaviour
{
    [SerializeField]
    private GameObject _upgradesPanel;

    [SerializeField]
    private Button _buttonLeftScroll;

    [SerializeField]
    private Button _buttonRightScroll;

    private NewGarageUpgradesModel _model;

    /// <summary>
    /// Inspector-assigned slots, each pairing a type with its container; the model reads them by
    /// index up to its own slot count.
    /// </summary>
    [SerializeField]
    private List<UpgradeItem> _containers = new List<UpgradeItem>();

    [Serializable]
    public class UpgradeItem
    {
        public NewGarageUpgradesModel.UpgradeType type;
        public NewGarageUpgradeContainer container;
    }

    public List<UpgradeItem> GetContainers()
    {
        return _containers;
    }

    public int MaxCountOfUpgrades = 5;

    private void OnEnable()
    {
        // Uses the first NewGarageUpgradesModel in the scene; Init must precede RefreshUpgrades
        // because the model reaches the containers through this view.
        _model = FindObjectOfType<NewGarageUpgradesModel>();
        _model.Init(this);
        _model.RefreshUpgrades();
        AttachEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    public void Close()
    {
        _upgradesPanel.SetActive(false);
    }

    /// <summary>
    /// The model learns the car and whether it is upgradable before the panel is redrawn.
    /// </summary>
    public void Setup(CarController currentCar)
    {
        _model.OnUpgradesPanelOpened(currentCar);

        SetupUpgradesPanel();
    }

    public void Open(CarController currentCar)
    {
        _upgradesPanel.SetActive(true);
        Setup(currentCar);
    }

    public void SetupUpgradesPanel()
    {
        _model.Init(this);
        _model.RefreshUpgrades();
    }

    public void SetItemType(int index, string type)
    {
        _containers[index].container.SetItemType(type);
    }

    public void SetItemPrice(int index, int price)
    {
        _containers[index].container.SetItemPrice(price);
    }

    public void SetItemMaxPrice(int index)
    {
        _containers[index].container.SetMaxPrice();
    }

    public void SetItemProgress(int index, int progress)
    {
        _containers[index].container.SetProgress(progress);
    }

    public void ChangeDescription(int index, bool show = true)
    {
        _containers[index].container.descriptionPanel.SetActive(show);
    }

    private void AttachEvents()
    {
        for (int i = 0; i < _containers.Count; i++)
        {
            // Copies the counter because all closures share a for-loop variable; without the copy
            // every listener would see the final value of i.
            int index = i;

            _containers[i].container._buttonUpgrade.onClick.AddListener(() =>
            {
                // On every press, before the model decides whether the purchase goes through, the
                // counter of the first achievement slot whose name matches achievement entry 4 is
                // increased.
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[4].Name)
                {
                    Progress.achievements.CounterAch1++;
                }
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[4].Name)
                {
                    Progress.achievements.CounterAch2++;
                }
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[4].Name)
                {
                    Progress.achievements.CounterAch3++;
                }
                _model.OnButtonUpgradeClick(_containers[index].container);
            });

            _containers[i].container._buttonInfo.onClick.AddListener(() => _model.OnDescriptionClick(_containers[index].container, index));
        }

        _buttonLeftScroll.onClick.AddListener(_model.OnButtonLeftScrollClick);
        _buttonRightScroll.onClick.AddListener(_model.OnButtonRightScrollClick);
    }

    /// <summary>
    /// RemoveAllListeners drops only listeners added in code, so OnEnable does not stack duplicates
    /// when the view is enabled again.
    /// </summary>
    private void RemoveEvents()
    {
        for (int i = 0; i < _containers.Count; i++)
        {
            _containers[i].container._buttonUpgrade.onClick.RemoveAllListeners();
            _containers[i].container._buttonInfo.onClick.RemoveAllListeners();
        }
        _buttonLeftScroll.onClick.RemoveAllListeners();
        _buttonRightScroll.onClick.RemoveAllListeners();
    }

    public void HidePreviews()
    {
        _model.ClearDescriptionsAndPreviews();
    }

    public bool IsOpened()
    {
        return _upgradesPanel.activeSelf;
    }
}
