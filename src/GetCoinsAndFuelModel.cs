/*
 * Drives the coin and fuel shop as the controller behind a view interface. The constructor hands
 * itself to the view and shows the balance, and the click handlers then switch panels or run
 * purchases. Coins are bought with real money through the purchaser, or through a confirm dialog
 * when the debug flag is set. Fuel is bought with coins, for a rewarded video, or as an unlimited
 * pack. Purchases write the global progress state and push the new balances back to the view and
 * to the interface-wide change events.
 */
using Lorvizo.Analytics;
using Lorvizo.DebugModule;
using CompleteProject;
using System;

public class GetCoinsAndFuelModel : IGetCoinsAndFuelController
{
    IGetCoinsAndFuelView _view;

    private Action _closeCallback;

    /// <summary>
    /// closeCallback is optional; when it is null the field stays null and closing only hides the
    /// panel.
    /// </summary>
    public GetCoinsAndFuelModel(IGetCoinsAndFuelView view, Action closeCallback = null)
    {
        _view = view;

        if (closeCallback != null)
        {
            _closeCallback = closeCallback;
        }

        // View init
        view.Init(this);

        // Init runs before the first balance write, so the view already holds this controller when
        // it is asked to show the currency.
        _view.SetCurrencyText(Progress.game.currency);
    }

    public void OnCurrenncyClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        ShowCurrency();
    }

    public void OnFuelClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        ShowFuel();
    }

    /// <summary>
    /// Hides the panel before running the optional close callback.
    /// </summary>
    public void OnCloseClick()
    {
        Audio.PlayAction(Audio.Action.OnClickExit);
        _view.SetMainPanel(false);
        if (_closeCallback != null)
        {
            _closeCallback();
        }
    }

    public void OnGetCurrencyClick(int index)
    {
        Audio.PlayAction(Audio.Action.OnClick);
        var current = index;
        // With the debug flag set, the index is captured in a local and BUY credits that tier at
        // once through the handler a real purchase uses. No store call is made.
        if (DebugFacade.isDebug)
        {
            ModalWindow.instance.Show("PURCHASE", new ButtonInfo("BUY", () =>
            {
                OnMoneytierBought(current);
            }));
            return;
        }
        BuyCoinsForRealMoney(current);
    }

    /// <summary>
    /// Index 1 is the rewarded-video slot and index 4 the unlimited pack. Any other index is a coin
    /// purchase, priced and sized by the same index in the GameEnergy tables.
    /// </summary>
    public void OnGetFuelClick(int index)
    {
        Audio.PlayAction(Audio.Action.OnClick);
        switch (index)
        {
            case 1:
                BuyFuelForAdvert();
                break;
            case 4:
                BuyFuelForRealMoney();
                break;
            default:
                // Buys only when the balance covers the price, so the balance never goes negative.
                // With 500 coins and a price of 300 the balance becomes 200; with 250 coins the
                // shop switches to the coin panel instead.
                if ((Progress.game.currency - GameEnergy.Prices[index]) >= 0)
                {
                    Audio.PlayAction(Audio.Action.OnBuyItem);
                    Audio.PlayAction(Audio.Action.OnFuelPurchase);
                    Progress.game.currency -= GameEnergy.Prices[index];
                    GameEnergy.AddFuel(GameEnergy.Values[index]);
                    _view.SetFuelText(GameEnergy.GetEnergy);
                    _view.SetCurrencyText(Progress.game.currency);
                    InterfaceControllersView.OnFuelChangedAct();
                }
                else
                {
                    ShowCurrency();
                }
                break;
        }
    }

    void OnEnable()
    {
        AdsManagerForAdMob.instance.RequestRewardedVideo();
    }

    /// <summary>
    /// The reward is granted only when the video callback reports success; a failed video changes
    /// nothing.
    /// </summary>
    private void BuyFuelForAdvert()
    {
        AdvertWrapper.instance.ShowSpilVideo(true, "GetFuel", (sucess) =>
        {
            if (!sucess) return;
            GetFuelVideo();
        },null,null);
    }

    private void GetFuelVideo()
    {
        // ANALYTICS
        AnalyticsManager.Log_Event("video", "ads_watched", "fuel");

        // Grants the same amount as the index-1 fuel slot, then records the watch time so the view
        // can restart its advert timer.
        GameEnergy.AddFuel(GameEnergy.Values[1]);
        _view.SetFuelText(GameEnergy.GetEnergy);
        _view.SetCurrencyText(Progress.game.currency);
        InterfaceControllersView.OnFuelChangedAct();
        GameEnergy.SetAdvertTime();
        _view.UpdateFuelAdvertTimer();

        //AchievementsNew
        var achName = AchievementsNew_Config.instance.Achievs[20].Name;
        // Only the first of the three tracked achievement slots whose name matches achievement 20
        // is counted. The two video counters below rise either way.
        if (Progress.achievements.CurrentAchName1 == achName)
        {
            Progress.achievements.CounterAch1++;
        }
        else if (Progress.achievements.CurrentAchName2 == achName)
        {
            Progress.achievements.CounterAch2++;
        }
        else if (Progress.achievements.CurrentAchName3 == achName)
        {
            Progress.achievements.CounterAch3++;
        }
        Progress.settings.FOR_VIDEO++;
        Progress.achievements.LastWatchVideoFuel_Map_Counter++;
        //AchievementsNew
    }

    /// <summary>
    /// For unlimited fuel in debug mode, the dialog's BUY calls the grant handler directly.
    /// Otherwise the store purchase is given that handler as its callback.
    /// </summary>
    private void BuyFuelForRealMoney()
    {
        if (DebugFacade.isDebug)
        {
            ModalWindow.instance.Show("PURCHASE", new ButtonInfo("BUY", OnFuelBought));
            return;

        }
        Purchaser.BuyProductID(Purchaser.UnlimitedFuel, OnFuelBought);
    }

    private void OnFuelBought()
    {
        Audio.PlayAction(Audio.Action.OnBuyItem);
        Audio.PlayAction(Audio.Action.OnFuelPurchase);
        // Sets the infinite flag and also fills the tank to the maximum.
        Progress.gameEnergy.isInfinite = true;
        GameEnergy.AddFuel(GameEnergy.GetMaximum);
        _view.SetInfinityFuelIcon();

        AdjustSpilWrapper.TrackIAP(PriceConfig.instance.energy.fuelPack5DefaultPrice);


        // ANALYTICS
        AnalyticsManager.Log_Event("premium shop", "unlimited_fuel", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));

        InterfaceControllersView.OnFuelChangedAct();
        Progress.game.atLeastOnePurchase = true;
        _view.SetFuelPricesAndValues();
    }

    public void OnCloseVideoBtnClick()
    {
        _view.SetNoVideoPanel(false);
    }

    /// <summary>
    /// Maps tiers 1 to 5 onto store products; any other index starts no purchase. The tier callback
    /// goes in the third argument, with null in the second, which is the slot the fuel purchase
    /// uses for its handler.
    /// </summary>
    private void BuyCoinsForRealMoney(int index)
    {
        switch (index)
        {
            case 1:
                Purchaser.BuyProductID(Purchaser.Rubies1, null, OnMoneytierBought);
                break;
            case 2:
                Purchaser.BuyProductID(Purchaser.Rubies2, null, OnMoneytierBought);
                break;
            case 3:
                Purchaser.BuyProductID(Purchaser.Rubies3, null, OnMoneytierBought);
                break;
            case 4:
                Purchaser.BuyProductID(Purchaser.Rubies4, null, OnMoneytierBought);
                break;
            case 5:
                Purchaser.BuyProductID(Purchaser.Rubies5, null, OnMoneytierBought);
                break;
        }
    }

    /// <summary>
    /// Credits the purchased tier. Each case reports its configured default price for tracking,
    /// logs the level and day count, and adds the configured coin amount cast to int. An unknown
    /// tier credits nothing but still refreshes the UI and sets the purchase flag.
    /// </summary>
    void OnMoneytierBought(int current)
    {

        Audio.PlayAction(Audio.Action.OnBuyItem);
        switch (current)
        {
            case 1:

                AdjustSpilWrapper.TrackIAP(PriceConfig.instance.currency.coinsPack1DefaultPrice);

                // ANALYTICS
                AnalyticsManager.Log_Event("premium shop", "coins_pack1", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));

                // Only tier 1 checks the pay-availability flag: it adds the configured amount when
                // the flag is set and a fixed 1000 coins otherwise.
                if (AdvertWrapper.isPayAvail)
                {
                    Progress.game.currency += (int)PriceConfig.instance.currency.coinsPack1;
                }
                else
                {
                    Progress.game.currency += 1000;
                }
                break;
            case 2:

                AdjustSpilWrapper.TrackIAP(PriceConfig.instance.currency.coinsPack2DefaultPrice);

                // ANALYTICS
                AnalyticsManager.Log_Event("premium shop", "coins_pack2", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));
                Progress.game.currency += (int)PriceConfig.instance.currency.coinsPack2;
                break;
            case 3:

                AdjustSpilWrapper.TrackIAP(PriceConfig.instance.currency.coinsPack3DefaultPrice);

                // ANALYTICS
                AnalyticsManager.Log_Event("premium shop", "coins_pack3", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));
                Progress.game.currency += (int)PriceConfig.instance.currency.coinsPack3;
                break;
            case 4:

                AdjustSpilWrapper.TrackIAP(PriceConfig.instance.currency.coinsPack4DefaultPrice);

                // ANALYTICS
                AnalyticsManager.Log_Event("premium shop", "coins_pack4", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));
                Progress.game.currency += (int)PriceConfig.instance.currency.coinsPack4;
                break;
            case 5:

                AdjustSpilWrapper.TrackIAP(PriceConfig.instance.currency.coinsPack5DefaultPrice);

                // ANALYTICS
                AnalyticsManager.Log_Event("premium shop", "coins_pack5", string.Format("{0}-{1}", Progress.game.activeLevel, Progress.statistics.days));
                Progress.game.currency += (int)PriceConfig.instance.currency.coinsPack5;
                break;
        }
        // Runs for every tier after the credit, so listeners and the view read the updated
        // balance.
        InterfaceControllersView.OnCurrencyChangedAct();
        _view.SetCurrencyText(Progress.game.currency);
        MarketNotificator.OnRefreshNotificationNeededAct();
        Progress.game.atLeastOnePurchase = true;
    }

    private void ShowVideo()
    {
    }

    private void VideoClosed(string location, string reason)
    {
        Audio.ResumeBackgroundMusic();
        Audio.Resume();
    }

    void VideoAdsIsWatched(int k)
    {
        Audio.PlayAction(Audio.Action.OnBuyItem);
        Progress.game.currency += 200;
        _view.SetCurrencyText(Progress.game.currency);
    }

    /// <summary>
    /// Opens the main panel with the coin content shown and the fuel content hidden, refreshes the
    /// coin offers, then redraws both balances. ShowFuel below mirrors this with the two contents
    /// swapped.
    /// </summary>
    public void ShowCurrency()
    {
        _view.SetMainPanel(true);
        _view.SetFuelContent(false);
        _view.SetCurrencyContent(true);
        _view.SetCurrencyPricesAndValues();
        _view.SetCurrencyText(Progress.game.currency);
        _view.SetFuelText(GameEnergy.GetEnergy);
    }

    public void ShowFuel()
    {
        _view.SetMainPanel(true);
        _view.SetCurrencyContent(false);
        _view.SetFuelContent(true);
        _view.SetFuelPricesAndValues();
        _view.SetCurrencyText(Progress.game.currency);
        _view.SetFuelText(GameEnergy.GetEnergy);
    }

}
