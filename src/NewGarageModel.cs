using UnityEngine;

/// <summary>
/// Garage page model: switches the page between its cars and upgrades panels.
/// </summary>
public class NewGarageModel : MonoBehaviour
{
    private NewGarageView _view;

    public void Init(NewGarageView view)
    {
        _view = view;
    }

    public void OnButtonCarsClick()
    {
        MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Cars);
        _view.ShowCarsPanel();
    }

    public void OnButtonUpgradesClick()
    {
        MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Upgrades);
        _view.ShowUpgradesPanel();
    }
}
