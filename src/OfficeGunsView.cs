using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of the office guns panel: the five gun slots, the scroll buttons and the gun Bob holds in
/// the shop preview.
/// </summary>
public class OfficeGunsView : MonoBehaviour
{
    [SerializeField]
    private GameObject _gunsPanel;

    [SerializeField]
    private Button _buttonNext;

    [SerializeField]
    private Button _buttonPrevious;

    /// <summary>
    /// Slot order is the slot index the model uses.
    /// </summary>
    [SerializeField]
    private List<OfficeGunContainer> _containers = new List<OfficeGunContainer>();

    /// <summary>
    /// Skinner of the Bob shown in the office.
    /// </summary>
    [SerializeField]
    private Car2DAnimatorSkiner _bobSkiner;

    private OfficeGunsModel _model;

    private void OnEnable()
    {
        _model = FindObjectOfType<OfficeGunsModel>();
        _model.Init(this);
        AttachEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    public List<OfficeGunContainer> GetContainers()
    {
        return _containers;
    }

    public void SetItem(int index, string type)
    {
        var container = _containers[index];
        container.SetItemType(type);
        container.SetupItem(type, Progress.Player.boughtGuns[type], Progress.Player.activeBobGun == type, _model);
    }

    /// <summary>
    /// The scroll button towards an end of the list hides while that end is on screen.
    /// </summary>
    public void SetScrollButtons(bool isFirstShown, bool isLastShown)
    {
        _buttonPrevious.gameObject.SetActive(!isFirstShown);
        _buttonNext.gameObject.SetActive(!isLastShown);
    }

    /// <summary>
    /// A gun not in the skinner's sets (the starting one) shows Bob without a shop gun.
    /// </summary>
    public void SetBobGun(string type, bool isDescription)
    {
        _bobSkiner.ChangeGun(type, isDescription);
    }

    public void ChangeDescription(OfficeGunContainer container, string type)
    {
        container.descriptionPanel.SetActive(!container.descriptionPanel.activeSelf);
    }

    public void Open()
    {
        _gunsPanel.SetActive(true);
    }

    public void Close()
    {
        _gunsPanel.SetActive(false);
    }

    public bool IsOpened()
    {
        return _gunsPanel.activeSelf;
    }

    private void AttachEvents()
    {
        _buttonNext.onClick.AddListener(_model.OnButtonNextClick);
        _buttonPrevious.onClick.AddListener(_model.OnButtonPreviousClick);
    }

    private void RemoveEvents()
    {
        _buttonNext.onClick.RemoveAllListeners();
        _buttonPrevious.onClick.RemoveAllListeners();
    }
}
