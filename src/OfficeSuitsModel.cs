using System;
using UnityEngine;
using Lorvizo.Analytics;

/// <summary>
/// Office suits logic: browses the shop's suits one at a time, buys them with coins or keys and
/// puts one on. Bob in the shop tries on the suit shown; any other click dresses him in his own
/// suit again.
/// </summary>
public class OfficeSuitsModel : MonoBehaviour
{
    public static Action OnSomethingClick = delegate { };

    private OfficeSuitsView _view;

    /// <summary>
    /// Place of the suit on screen in ShopManager.instance.suits.
    /// </summary>
    private int _index;

    void OnEnable()
    {
        OnSomethingClick += ResetSuitPreview;
    }

    void OnDisable()
    {
        OnSomethingClick -= ResetSuitPreview;
    }

    public void Init(OfficeSuitsView view)
    {
        _view = view;
        ChangeSuit(Progress.Player.activeBobSuit);
    }

    /// <summary>
    /// Shows the suit of this type; an empty type shows the one on screen again, e.g. after keys
    /// were won elsewhere.
    /// </summary>
    public void ChangeSuit(string type)
    {
        if (type != string.Empty)
        {
            _index = ShopManager.instance.suits.FindIndex(item => item.name == type);
        }

        // Before the office is first shown there is nothing to refresh.
        if (_view == null)
        {
            return;
        }

        var suit = ShopManager.instance.suits[_index];
        _view.SetSuit(suit, Progress.Player.boughtSuits[suit.name], Progress.Player.activeBobSuit == suit.name);
    }

    public void ResetSuitPreview()
    {
        if (_view != null)
        {
            _view.SetBobSuit(Progress.Player.activeBobSuit);
        }
    }

    public void OnButtonNextClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
            return;
        Audio.PlayAction(Audio.Action.OnClick);
        ChangeSuit(ShopManager.instance.suits[(_index + 1) % ShopManager.instance.suits.Count].name);
    }

    public void OnButtonPreviousClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
            return;
        Audio.PlayAction(Audio.Action.OnClick);
        var count = ShopManager.instance.suits.Count;
        ChangeSuit(ShopManager.instance.suits[(_index + count - 1) % count].name);
    }

    /// <summary>
    /// Enough silver or golden keys open the suit for those keys; otherwise it costs its price in
    /// coins. A bought suit is put on at once.
    /// </summary>
    public void OnButtonBuyClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
            return;

        var suit = ShopManager.instance.suits[_index];
        bool canBuyWithKeys = false;
        if (suit.silverKeysToOpen != 0 && Progress.game.silverKeys >= suit.silverKeysToOpen)
        {
            Progress.game.silverKeys -= suit.silverKeysToOpen;
            canBuyWithKeys = true;
        }
        else if (suit.goldenKeysToOpen != 0 && Progress.game.goldenKeys >= suit.goldenKeysToOpen)
        {
            Progress.game.goldenKeys -= suit.goldenKeysToOpen;
            canBuyWithKeys = true;
        }

        if (!canBuyWithKeys && Progress.game.currency < suit.price)
        {
            Audio.PlayAction(Audio.Action.OnClick);
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
            return;
        }

        if (!canBuyWithKeys)
            Progress.game.currency -= suit.price;
        Progress.Player.boughtSuits[suit.name] = true;
        Audio.PlayAction(Audio.Action.OnBuyClothing);
        AnalyticsManager.Log_Event("suits", "bought", suit.name, -1);

        if (InterfaceControllersView.OnCurrencyChangedAct != null)
            InterfaceControllersView.OnCurrencyChangedAct();

        PutOn(suit.name);
    }

    public void OnButtonEquipClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
            return;
        Audio.PlayAction(Audio.Action.OnClick);
        PutOn(ShopManager.instance.suits[_index].name);
    }

    /// <summary>
    /// activeSuit counts from 1 in shop order, as the skinners read it (0 is no suit).
    /// </summary>
    void PutOn(string type)
    {
        Progress.Player.activeBobSuit = type;
        Progress.Player.activeSuit = ShopManager.instance.suits.FindIndex(item => item.name == type) + 1;
        ChangeSuit(type);
    }
}
