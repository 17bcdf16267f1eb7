using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of the office suits panel: one suit at a time with its price or state, the browse, buy
/// and equip buttons, Bob wearing the suit and thinking of what it does.
/// </summary>
public class OfficeSuitsView : MonoBehaviour
{
    [SerializeField] private GameObject _suitsPanel;
    [SerializeField] private Button _buttonNext;
    [SerializeField] private Button _buttonPrevious;
    [SerializeField] private Button _buttonBuy;
    [SerializeField] private Button _buttonEquip;
    [SerializeField] private GameObject _equipedPanel;
    [SerializeField] private Text _textPrice;
    [SerializeField] private GameObject _coinGameObject;

    /// <summary>
    /// The Bob shown in the office, and his thought cloud.
    /// </summary>
    [SerializeField] private PlayerShopSkiner _playerSkiner;
    [SerializeField] private OfficeBobThoughts _bobThoughts;

    private OfficeSuitsModel _model;

    private void OnEnable()
    {
        _model = FindObjectOfType<OfficeSuitsModel>();
        _model.Init(this);
        AttachEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    /// <summary>
    /// A suit that is not bought shows its price, or "UNLOCK" when the player has the keys it asks
    /// for.
    /// </summary>
    public void SetSuit(ShopManager.Item suit, bool isBought, bool isActive)
    {
        _buttonBuy.gameObject.SetActive(!isBought);
        _buttonEquip.gameObject.SetActive(isBought && !isActive);
        _equipedPanel.SetActive(isActive);
        _textPrice.gameObject.SetActive(!isBought);

        if (!isBought)
        {
            if ((suit.silverKeysToOpen != 0 && Progress.game.silverKeys >= suit.silverKeysToOpen) ||
                (suit.goldenKeysToOpen != 0 && Progress.game.goldenKeys >= suit.goldenKeysToOpen))
            {
                _textPrice.text = "UNLOCK";
                _coinGameObject.SetActive(false);
            }
            else
            {
                _textPrice.text = suit.price.ToString();
                _coinGameObject.SetActive(true);
            }
        }

        SetBobSuit(suit.name);
        if (IsOpened())
        {
            _bobThoughts.ChangeThought(suit.name, true);
        }
    }

    public void SetBobSuit(string type)
    {
        _playerSkiner.ChangeSkin(type);
    }

    /// <summary>
    /// The panel opens on the suit Bob wears.
    /// </summary>
    public void Open()
    {
        _suitsPanel.SetActive(true);
        OfficeView.IsSuitsOpened = true;
        _model.ChangeSuit(Progress.Player.activeBobSuit);
    }

    public void Close()
    {
        _suitsPanel.SetActive(false);
        OfficeView.IsSuitsOpened = false;
        _bobThoughts.ChangeThought(string.Empty);
    }

    public bool IsOpened()
    {
        return _suitsPanel.activeSelf;
    }

    /// <summary>
    /// A promo code gave the Tank suit; it is shown.
    /// </summary>
    public void OnPromoCodeRecieved()
    {
        _model.ChangeSuit("Tank");
    }

    private void AttachEvents()
    {
        _buttonNext.onClick.AddListener(_model.OnButtonNextClick);
        _buttonPrevious.onClick.AddListener(_model.OnButtonPreviousClick);
        _buttonBuy.onClick.AddListener(_model.OnButtonBuyClick);
        _buttonEquip.onClick.AddListener(_model.OnButtonEquipClick);
    }

    private void RemoveEvents()
    {
        _buttonNext.onClick.RemoveAllListeners();
        _buttonPrevious.onClick.RemoveAllListeners();
        _buttonBuy.onClick.RemoveAllListeners();
        _buttonEquip.onClick.RemoveAllListeners();
    }
}
