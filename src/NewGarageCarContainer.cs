/*
 * Drives one car slot of the garage screen. SetupItem switches the price, buy, use, upgrade and
 * info widgets to match whether the car is owned and whether it is the active one. It then wires
 * their clicks back to the NewGarageCarsModel passed in. SetItemType shows only the object groups
 * with the chosen name, and ShowUpgradeAnim plays a one-shot animation whose object is hidden
 * again when it stops. The model toggles descriptionPanel directly, through the view's container
 * list.
 */
using System;
using UnityEngine;
using System.Collections;
using Lorvizo.InAppPurchases;
using SmartLocalization;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class NewGarageCarContainer : MonoBehaviour
{
    /// <summary>
    /// A named group of scene objects. SetItemType activates the items of the groups whose name
    /// matches and deactivates all others.
    /// </summary>
    [Serializable]
    public class ItemType
    {
        [SerializeField]
        public string name = string.Empty;
        [SerializeField]
        public GameObject[] items = new GameObject[0];
    }

    [SerializeField] public GameObject[] _goldStarsList;
    [SerializeField]
    public GameObject descriptionPanel;
    [SerializeField] public GameObject _coinGameObject;
    [SerializeField]
    public GameObject boughtPanel;
    [SerializeField] public Button _buttonUpgrade;
    [SerializeField]
    public Button _buttonBuy;
    [SerializeField]
    public Button _buttonBuyDisabled;
    [SerializeField]
    public Button _buttonUse;
    [SerializeField]
    public Button _buttonInfo;
    [SerializeField]
    public Button _buttonComingSoon;
    [SerializeField]
    public Text _textPrice;
    [SerializeField]
    public string _textMaximumPrice;
    public string itemName;
    public ItemType[] types;

    [SerializeField] private Animation _upgradeAnimation;

    /// <summary>
    /// Uses exact string equality. If no group matches, every item ends up inactive; if two groups
    /// share the name, both are shown.
    /// </summary>
    public void SetItemType(string type)
    {
        for (int i = 0; i < types.Length; i++)
        {
            var active = types[i].name == type;

            foreach (var item in types[i].items)
            {
                item.SetActive(active);
            }
        }
    }

    public void ShowUpgradeAnim()
    {
        StartCoroutine(UpgradeAnimCoroutine());
    }
    
    /// <summary>
    /// Yields one frame at a time until the Animation stops playing, then hides its object. Calling
    /// ShowUpgradeAnim again while this runs starts a second coroutine on the same Animation.
    /// </summary>
    IEnumerator UpgradeAnimCoroutine()
    {
        _upgradeAnimation.gameObject.SetActive(true);
        _upgradeAnimation.Play();

        while (_upgradeAnimation.isPlaying)
        {
            yield return 0;
        }

        _upgradeAnimation.gameObject.SetActive(false);
    }

    public void SetupItem(string type, bool isCarAvailable, bool isCarActive, NewGarageCarsModel model)
    {
        var shopCar = ShopManager.instance.cars.Find(item => item.name == type);
        // A car missing from ShopManager's list counts as non-premium here, so the coin icon stays
        // visible.
        var carIsPremium = shopCar != null && shopCar.isPremium;

        _textPrice.gameObject.SetActive(!isCarAvailable);
        _coinGameObject.gameObject.SetActive(!carIsPremium);

        if (boughtPanel)
        { 
            boughtPanel.gameObject.SetActive(isCarAvailable);
        }
        // Resulting states: owned and active shows upgrade only; owned and not active shows use;
        // not owned shows buy plus the price text.
        _buttonUpgrade.gameObject.SetActive(isCarActive);
        _buttonBuy.gameObject.SetActive(!isCarAvailable);
        _buttonUse.gameObject.SetActive(isCarAvailable && !isCarActive);

        if (_buttonComingSoon)
        {
            _buttonComingSoon.gameObject.SetActive(false);
        }

        // For an unowned car, the model writes the price into _textPrice, or a test drive label
        // for premium cars not yet driven.
        if (!isCarAvailable)
        {
            model.SetCarPrice(this, type);
            // Listeners are cleared before each add because SetupItem can run many times on one
            // container. Without this, each call would stack another handler and one click would
            // fire them all.
            _buttonBuy.onClick.RemoveAllListeners();
            _buttonBuy.onClick.AddListener(() =>
            {
                model.OnBuyCarButtonClick(this, type);
            });
        }
        else
        {
            _buttonUse.onClick.RemoveAllListeners();
            _buttonUse.onClick.AddListener(() =>
            {
                model.OnSelectCarButtonClick(type);
            });
        }

        // Only the active car's upgrade button gets a fresh listener; on other cars the button is
        // hidden above.
        if (isCarActive)
        {
            _buttonUpgrade.onClick.RemoveAllListeners();
            _buttonUpgrade.onClick.AddListener(() =>
            {
                NewGarageView.OnUpgradeClickAct();
            });
        }

        _buttonInfo.onClick.RemoveAllListeners();
        _buttonInfo.onClick.AddListener(() =>
        {
            model.OnDescriptionClick(this, type);
        });
    }

    /// <summary>
    /// Hides Use when this slot's car is the active one and shows it otherwise; the other buttons
    /// are left as they are.
    /// </summary>
    public void SetupUseButton(bool activeItem)
    {
        _buttonUse.gameObject.SetActive(!activeItem);
    }
}
