/*
 * Pairs a free-candy view, which toggles panels and checks a timer, with a controller that
 * receives its clicks.
 */
using UnityEngine;

public interface IFreeCandyView
{
    void Init(IFreeCandyController controller);
    void SetFreeCandyPanel(bool enable);

    void SetNoVideoPanel(bool enable);
    void CheckTimer();
}

public interface IFreeCandyController
{
    void OnVideoClick();

    void OnCloseClick();
    void OnCloseNoVideoClick();
}
