using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс инкапсулирующий основу логики и отображения страницы ангара
/// </summary>
public class NewGarageView : MonoBehaviour
{
    /// <summary>
    ///Действие вызывающиеся при нажатии на улучшения машины
    /// </summary>
    public static System.Action OnUpgradeClickAct = () => { };

    public static bool CarsOpened;

    /// <summary>
    ///Кнопка апгрейдов
    /// </summary>
    [SerializeField]
    private Button _buttonUpgrades;

    /// <summary>
    ///Кнопка машин
    /// </summary>
    [SerializeField]
    private Button _buttonCars;

    /// <summary>
    ///Объект иконки с кнопки апгрейдов
    /// </summary>
    [SerializeField]
    private Image _imageButtonUpgrades;

    /// <summary>
    ///Объект иконки с кнопки машин
    /// </summary>
    [SerializeField]
    private Image _imageButtonCars;

    /// <summary>
    ///Контейнер за машины
    /// </summary>
    [SerializeField]
    private GameObject _carsPanelObject;

    /// <summary>
    ///Контейнер за апгрейды
    /// </summary>
    [SerializeField]
    private GameObject _upgradesPanelObject;

    /// <summary>
    ///Объект UI апгрейдов
    /// </summary>
    [SerializeField]
    private NewGarageUpgradesView _upgradesView;

    /// <summary>
    ///Объект UI машин
    /// </summary>
    [SerializeField]
    private NewGarageCarsView _carsView;

    /// <summary>
    /// Анимация контеируего объекта страницы апгрейдов
    /// </summary>
    public Animation _upgradesPanelAnimation; 

    /// <summary>
    ///Модель отображения ангара
    /// </summary>
    private NewGarageModel _model;  

    /// <summary>
    /// Init runs on every enable and RemoveEvents on every disable, so button listeners and the
    /// static subscription are always added and removed in pairs.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    /// <summary>
    ///Получаем ссылку на модель, подгружаем значения апгрейдов из сохранения и подключаем обработчики событий.
    /// </summary>
    public void Init() {
        _model = GetComponent<NewGarageModel>();
        _model.Init(this);

        StartCoroutine(SetupUpgrades());

        AttachEvents();
    }

    /// <summary>
    /// Через кадр привязываем к странице улучшений текущую машину и открываем страницу улучшений.
    /// </summary>
    /// <returns></returns>
    public IEnumerator SetupUpgrades() {
        // Waiting one frame lets other components finish enabling before the active car is looked
        // up. The cars view must be able to return that car's object by then.
        yield return 0;
        GameObject currentCar = _carsView.GetCurrentCar(Progress.game.activeBobCar);
        CarController carController = currentCar.GetComponent<CarController>();
        _upgradesView.Setup(carController);
        _model.OnButtonUpgradesClick();

        // Set after the upgrades page is shown, so the flag means the cars panel is not the one
        // open.
        CarsOpened = false;
    }

    /// <summary>
    /// Присоединяем обработчики событий, нажатия кнопок и обработчик нажатия на улучшения машины.
    /// При нажатии по кнопкам улучшений и машин, отображается сопутствующая страница.
    /// </summary>
    private void AttachEvents() {
        _buttonUpgrades.onClick.AddListener(()=> {
            _model.OnButtonUpgradesClick();
        });

        _buttonCars.onClick.AddListener(() =>
        {
            _model.OnButtonCarsClick();
        });

        // OnUpgradeClickAct is static. The matching -= in RemoveEvents keeps one subscription per
        // enabled view, so a disabled view stops reacting to upgrade clicks.
        OnUpgradeClickAct += OnUpgradeClick;
    }

    public static void OnSomethingClicked()
    { 
        // The cars model is notified before the upgrades model.
        NewGarageCarsModel.OnSomethingClick.Invoke();
        NewGarageUpgradesModel.OnSomethingClick.Invoke();
    }

    /// <summary>
    /// Обработчик нажатия Апгрейдов на страницу алгрейдов
    /// </summary>
    private void OnUpgradeClick()
    {
        _model.OnButtonUpgradesClick();
    }

    private void RemoveEvents()
    {
        // RemoveAllListeners also drops any listener other code has put on these two buttons, not
        // only the ones added in AttachEvents.
        _buttonUpgrades.onClick.RemoveAllListeners();
        _buttonCars.onClick.RemoveAllListeners();
        OnUpgradeClickAct -= OnUpgradeClick;
    }

    /// <summary>
    /// Переключает страницы улучшений и машин: закрывает ненужную и вызывает действие открытия нужной
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="openAction"></param>
    public void OpenNeededPanel(MonoBehaviour panel, System.Action openAction)
    {
        // The two checks are independent. Passing the upgrades view runs only the second block,
        // and passing the cars view runs only the first. Any other panel runs both, and the second
        // block wins, leaving the upgrades container active.
        if (panel != _upgradesView)
        {
            _upgradesView.Close();
            _upgradesView.HidePreviews();

            _carsPanelObject.SetActive(true);
            _upgradesPanelObject.SetActive(false);

            _imageButtonCars.color = new Color(_imageButtonCars.color.r, _imageButtonCars.color.g,
                _imageButtonCars.color.b, 0);

            _imageButtonUpgrades.color = new Color(_imageButtonCars.color.r, _imageButtonCars.color.g,
                _imageButtonCars.color.b, 1);
        }

        if (panel != _carsView)
        {
            _carsView.Close();
            _carsView.HidePreviews();

            _carsPanelObject.SetActive(false);
            _upgradesPanelObject.SetActive(true);

            _imageButtonUpgrades.color = new Color(_imageButtonUpgrades.color.r, _imageButtonUpgrades.color.g,
                _imageButtonUpgrades.color.b, 0);

            _imageButtonCars.color = new Color(_imageButtonCars.color.r, _imageButtonCars.color.g,
                _imageButtonCars.color.b, 1);
        }

        // The open action runs after the containers are switched, so it acts on a panel that is
        // already active.
        openAction();
    }

    public void ShowUpgradesPanel()
    {
        OpenNeededPanel(_upgradesView, () =>
        {
            // The car is looked up again on every open, so a car chosen in the cars panel is the
            // one the upgrades page shows.
            GameObject currentCar = _carsView.GetCurrentCar(Progress.game.activeBobCar);
            CarController carController = currentCar.GetComponent<CarController>();
            _upgradesView.Open(carController);
        });
    }

    public bool IsCarsPanelOpened()
	{
		return _carsView.IsOpened();
	}

	public bool IsUpgradesPanelOpened()
	{
		return _upgradesView.IsOpened();
	}

	public void ShowCarsPanel()
    {
        OpenNeededPanel(_carsView, _carsView.Open);
	}

    public void ReturnUpgradesPanel()
    {
        // Playing, jumping to time 1.0 and sampling snaps the roll-in animation to its pose at
        // that time. Stop then halts playback so it does not run on from there.
        _upgradesPanelAnimation.Play("right_pane_rollIn_01");
        _upgradesPanelAnimation["right_pane_rollIn_01"].time = 1.0f;
        _upgradesPanelAnimation.Sample();
        _upgradesPanelAnimation.Stop();
    }
}
