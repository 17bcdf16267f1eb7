using UnityEngine;

/// <summary>
/// Office page model: switches the page between its guns and suits panels. The flag tells a
/// player's tap (with its click sound) from an opening made by code.
/// </summary>
public class OfficeModel : MonoBehaviour
{
    private OfficeView _view;

    public void Init(OfficeView view)
    {
        _view = view;
    }

    public void OnButtonGunsClick(bool isClicked)
    {
        if (isClicked)
        {
            Audio.PlayAction(Audio.Action.OnClick);
        }
        MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Guns);
        _view.OpenGunsPanel();
    }

    public void OnButtonSuitsClick(bool isClicked)
    {
        if (isClicked)
        {
            Audio.PlayAction(Audio.Action.OnClick);
        }
        MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Suits);
        _view.OpenSuitsPanel();
    }
}
