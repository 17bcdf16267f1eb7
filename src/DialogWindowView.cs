/*
 * Unity view that owns the four dialog panels, their buttons, and the connection status content,
 * and forwards button clicks to an IDialogWindowController. Init must run before any clicks reach
 * the controller, because the listeners are added only in AttachEvents. The get-fuel action loads
 * a separate GetCoinsAndFuel scene on first use and reuses its model until that model's close
 * callback destroys the canvas and clears the cached reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogWindowView : MonoBehaviour, IDialogWindowView
{
    [SerializeField] private GameObject _panelConnection;
    [SerializeField] private GameObject _panelMessage;
    [SerializeField] private GameObject _panelNoFuel;
    [SerializeField] private GameObject _panelAskForFuel;

    [SerializeField] private Button _pMessageBtnClose;
    [SerializeField] private Button _pNoFuelBtnClose;
    [SerializeField] private Button _pNoFuelBtnGetFuel;
    [SerializeField] private Button _pNoFuelBtnAsk;
    [SerializeField] private Button _pAskBtnClose;
    [SerializeField] private Button _pConnectBtnClose;

    /// <summary>
    /// Expected to hold at least two entries: index 0 is shown when not connected and index 1 when
    /// connected.
    /// </summary>
    [SerializeField] private List<GameObject> _connectContent = new List<GameObject>();

    private IDialogWindowController   _controller;
    private GetCoinsAndFuelModel _getCoinsAndFuelModel;

    public void Init(IDialogWindowController controller)
    {
        _controller = controller;
        AttachEvents();
    }

    /// <summary>
    /// Only the panel matching the given type is shown or hidden, and the other panels are left as
    /// they are.
    /// </summary>
    public void SetPanel(DialogWindowModel.DialogType type, bool show)
    {
        switch (type)
        {
            case DialogWindowModel.DialogType.Connection:
                _panelConnection.SetActive(show);
                break;
            case DialogWindowModel.DialogType.Messages:
                _panelMessage.SetActive(show);
                break;
            case DialogWindowModel.DialogType.NoFuel:
                _panelNoFuel.SetActive(show);
                break;
            case DialogWindowModel.DialogType.AskFoeFuel:
                _panelAskForFuel.SetActive(show);
                break;
        }
    }

    public void ShowFuelPanel()
    {
        StartCoroutine(InitGetCoinsAndFuel(false));
    }

    public void SetConnectPanel(bool isConnected)
    {
        _connectContent[0].SetActive(!isConnected);
        _connectContent[1].SetActive(isConnected);
    }

    /// <summary>
    /// Each button calls the controller method for its own panel; _controller must already be set,
    /// which Init does first.
    /// </summary>
    private void AttachEvents()
    {
        _pMessageBtnClose.onClick.AddListener(_controller.OnMessageBtnClose);
        _pNoFuelBtnClose.onClick.AddListener(_controller.OnNoFuelBtnClose);
        _pNoFuelBtnGetFuel.onClick.AddListener(_controller.OnNoFuelBtnGet);
        _pNoFuelBtnAsk.onClick.AddListener(_controller.OnNoFuelBtnAsk);
        _pAskBtnClose.onClick.AddListener(_controller.OnAskBtnClose);
        _pConnectBtnClose.onClick.AddListener(_controller.OnConnectBtnClose);
    }

    /// <summary>
    /// The scene is loaded and the model built only while no model is cached. The one-frame yield
    /// lets the additively loaded view exist before FindObjectOfType runs.
    /// </summary>
    private IEnumerator InitGetCoinsAndFuel(bool isShowCurrency = true)
    {
        if (_getCoinsAndFuelModel == null)
        {
            Application.LoadLevelAdditive("GetCoinsAndFuel");
            yield return null;
            GameObject go = FindObjectOfType<GetCoinsAndFuelView>().gameObject;
            IGetCoinsAndFuelView view = (go.GetComponent(typeof(IGetCoinsAndFuelView))) as IGetCoinsAndFuelView;
            // On close, the callback destroys the loaded canvas if it is found and clears the
            // cache, so the next request loads the scene again.
            _getCoinsAndFuelModel = new GetCoinsAndFuelModel(view, () =>
                                                         {
                                                             GameObject canvasGo = GameObject.Find("GetCoinsAndFuelCanvas");
                                                             if (canvasGo != null)
                                                             {
                                                                 Destroy(canvasGo);
                                                             }
                                                             _getCoinsAndFuelModel = null;
                                                         });
        }
        // ShowFuelPanel passes false, so the fuel view is shown; the default true shows currency
        // instead.
        if (isShowCurrency)
        {
            _getCoinsAndFuelModel.ShowCurrency();
        }
        else
        {
            _getCoinsAndFuelModel.ShowFuel();
        }
    }
}
