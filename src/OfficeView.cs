/*
 * Drives a two-tab office screen for suits and guns. On enable it wires the tab buttons to
 * OfficeModel, then one frame later asks the model to select the guns tab. OpenSuitsPanel and
 * OpenGunsPanel both route through OpenNeededPanel, which closes the other tab's view, swaps the
 * panel objects and button highlights, notifies both tab models through OnSomethingClicked, and
 * finally runs the chosen view's Open. A promo code arriving through OnPromoCodeRecieved switches
 * to the suits tab before handing the code to the suits view.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OfficeView : MonoBehaviour
{
    [SerializeField] private Button _buttonSuits;
    [SerializeField] private Button _buttonGuns;
    [SerializeField] private Image _imageButtonSuits;
    [SerializeField] private Image _imageButtonGuns;

    [SerializeField] private GameObject _suitsPanelObject;
    [SerializeField] private GameObject _gunsPanelObject;
    [SerializeField] private OfficeSuitsView _suitsView;
    [SerializeField] private OfficeGunsView _gunsView;

    public TutorialMarket tutorial;

    private OfficeModel _model;

    /// <summary>
    /// Shows whether suits view opened or not (*bool*)
    /// </summary>
    public static bool IsSuitsOpened = false;

    private void OnEnable()
    {
        this.Init();
    }

    private void OnDisable()
    {
        this.RemoveEvents();
    }
    

    /// <summary>
    /// Initializes the view (*void*)
    /// </summary>
    public void Init()
    {
        // Init runs on every enable, so the model is initialised again each time the object is
        // shown; OnDisable removes the listeners added here so they do not stack.
        this._model = this.GetComponent<OfficeModel>();
        this._model.Init(this);
        this.AttachEvents();

        StartCoroutine(SetupOfficeView());
    }

    private IEnumerator SetupOfficeView()
    {
        // Waiting one frame lets other components finish enabling before the guns tab is selected;
        // this call passes false where the button listeners pass true.
        yield return 0;
        _model.OnButtonGunsClick(false);
    }

    /// <summary>
    /// Attaches events (*void*)
    /// </summary>
    private void AttachEvents()
    {
        this._buttonSuits.onClick.AddListener(() => this._model.OnButtonSuitsClick(true));
        this._buttonGuns.onClick.AddListener(() => this._model.OnButtonGunsClick(true));
    }

    /// <summary>
    /// Removes all events (*void*)
    /// </summary>
    private void RemoveEvents()
    {
        this._buttonSuits.onClick.RemoveAllListeners();
        this._buttonGuns.onClick.RemoveAllListeners();
    }

    public static void OnSomethingClicked()
    {
        OfficeSuitsModel.OnSomethingClick();
        OfficeGunsModel.OnSomethingClick();
    }

    public void OpenNeededPanel(MonoBehaviour panel, Action openAction)
    {
        // Passing _suitsView runs only this branch: guns is closed, the suits panel is shown, the
        // suits button image gets alpha 0 and the guns one alpha 1. Passing _gunsView runs only
        // the next branch, with the roles swapped.
        if (panel != _gunsView)
        {
            _gunsView.Close();

            _suitsPanelObject.SetActive(true);
            _gunsPanelObject.SetActive(false);

            _imageButtonSuits.color = new Color(_imageButtonGuns.color.r, _imageButtonGuns.color.g,
                _imageButtonGuns.color.b, 0.00f);
            _imageButtonGuns.color = new Color(_imageButtonGuns.color.r, _imageButtonGuns.color.g,
                _imageButtonGuns.color.b, 1.00f);
        }
        if (panel != _suitsView)
        {
            _suitsView.Close();

            _suitsPanelObject.SetActive(false);
            _gunsPanelObject.SetActive(true);

            _imageButtonGuns.color = new Color(_imageButtonGuns.color.r, _imageButtonGuns.color.g,
                _imageButtonGuns.color.b, 0.00f);
            _imageButtonSuits.color = new Color(_imageButtonGuns.color.r, _imageButtonGuns.color.g,
                _imageButtonGuns.color.b, 1.00f);
        }

        // Both tab models are notified before the chosen view's Open runs.
        OnSomethingClicked();
        openAction();
    }

    public bool IsSuitsPanelOpened()
    {
        return _suitsView.IsOpened();
    }

    public bool IsGunsPanelOpened()
    {
        return _gunsView.IsOpened();
    }

    /// <summary>
    /// Opens suits view
    /// </summary>
    public void OpenSuitsPanel()
    {
        // The tutorial prompt appears only on the first suits opening, because the flag is set
        // right after it so later openings skip it.
        if (Progress.tutorial.isOffice == false)
        {
            tutorial.ShowBob("Office");
            Progress.tutorial.isOffice = true;
        }
        OpenNeededPanel(_suitsView, _suitsView.Open);
    }
    
    /// <summary>
    /// Opens guns view
    /// </summary>
    public void OpenGunsPanel()
    {
        OpenNeededPanel(_gunsView, _gunsView.Open);
    }

    public void OnPromoCodeRecieved()
    {
        StartCoroutine(PromoCodeCycle());
    }

    IEnumerator PromoCodeCycle()
    {
        // The suits tab is selected after half a second, then one more frame passes before the
        // promo code reaches _suitsView, so the view has been switched to by the time it handles
        // the code.
        yield return new WaitForSeconds(0.5f);
        _model.OnButtonSuitsClick(false);
        yield return 0;
        _suitsView.OnPromoCodeRecieved();
        yield return new WaitForSeconds(0.5f);
    }
}
