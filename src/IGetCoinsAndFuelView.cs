/*
 * A view and controller pair for a window with currency and fuel sections: the view toggles panels
 * and shows amounts, prices, an infinite-fuel icon and an advert timer, and the controller
 * receives section, close and per-index get clicks.
 */
using UnityEngine;

//Basic interface
public interface IGetCoinsAndFuelView
{
    void Init(IGetCoinsAndFuelController controller);
    void SetMainPanel(bool enable);
    void SetCurrencyContent(bool enable);
    void SetFuelContent(bool enable);
    void SetCurrencyText(int currency);
    void SetFuelText(int fuel);
    void SetCurrencyPricesAndValues();
    void SetFuelPricesAndValues();
    void SetNoVideoPanel(bool enable);
    void SetInfinityFuelIcon();
    void UpdateFuelAdvertTimer();
}

public interface IGetCoinsAndFuelController
{
    void OnCurrenncyClick();
    void OnFuelClick();
    void OnCloseClick();
    void OnGetCurrencyClick(int index);
    void OnGetFuelClick(int index);
    void OnCloseVideoBtnClick();
}
