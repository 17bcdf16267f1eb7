using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of the garage cars panel: the five car slots, the scroll buttons and the preview cars on
/// the spawn point. Preview cars are loaded on first show and kept by type.
/// </summary>
public class NewGarageCarsView : MonoBehaviour
{
    [SerializeField]
    private GameObject _carsPanel;

    [SerializeField]
    private Button _buttonLeftScroll;

    [SerializeField]
    private Button _buttonRightScroll;

    /// <summary>
    /// Slot order is the slot index the model uses.
    /// </summary>
    [SerializeField]
    private List<NewGarageCarContainer> _containers = new List<NewGarageCarContainer>();

    private Dictionary<string, GameObject> _cars = new Dictionary<string, GameObject>();

    private NewGarageCarsModel _model;

    private void OnEnable()
    {
        _model = FindObjectOfType<NewGarageCarsModel>();
        _model.Init(this);
        AttachEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    public List<NewGarageCarContainer> GetContainers()
    {
        return _containers;
    }

    public void SetItem(int index, string type)
    {
        var container = _containers[index];
        container.itemName = type;
        container.SetItemType(type);
        container.SetupItem(type, Progress.game.carsBought[type], Progress.game.activeBobCar == type, _model);
    }

    public bool ExistsCar(string type)
    {
        return _cars.ContainsKey(type) && _cars[type] != null;
    }

    public void SetCar(string type, GameObject car)
    {
        _cars[type] = car;
    }

    /// <summary>
    /// Loads the car first if it was never shown.
    /// </summary>
    public GameObject GetCurrentCar(string type)
    {
        if (!ExistsCar(type))
        {
            _model.InitCar(type);
        }

        GameObject car;
        _cars.TryGetValue(type, out car);
        return car;
    }

    /// <summary>
    /// Only the car of this type stays visible on the spawn point.
    /// </summary>
    public void ShowCar(string type)
    {
        if (!ExistsCar(type))
        {
            // InitCar shows the car once it is loaded.
            _model.InitCar(type);
            return;
        }

        foreach (var car in _cars)
        {
            if (car.Value != null)
            {
                car.Value.SetActive(car.Key == type);
            }
        }
    }

    public void ChangeDescription(int index, bool show = true)
    {
        _containers[index].descriptionPanel.SetActive(show);
    }

    public void Open()
    {
        _carsPanel.SetActive(true);
        NewGarageView.CarsOpened = true;
    }

    public void Close()
    {
        _carsPanel.SetActive(false);
        NewGarageView.CarsOpened = false;
    }

    public bool IsOpened()
    {
        return _carsPanel.activeSelf;
    }

    public void HidePreviews()
    {
        _model.ClearDescriptionsAndPreviews();
    }

    private void AttachEvents()
    {
        _buttonLeftScroll.onClick.AddListener(_model.OnButtonLeftScrollClick);
        _buttonRightScroll.onClick.AddListener(_model.OnButtonRightScrollClick);
    }

    private void RemoveEvents()
    {
        _buttonLeftScroll.onClick.RemoveAllListeners();
        _buttonRightScroll.onClick.RemoveAllListeners();
    }
}
