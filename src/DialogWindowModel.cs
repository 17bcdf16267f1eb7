/*
 * Acts as the controller between a dialog view and its callers, opening and closing the view's
 * panels by DialogType. The constructor hands itself to the view through Init, and the view then
 * wires its close and action buttons to the handlers below. Each handler plays the click sound
 * before it acts.
 */
using System;

public class DialogWindowModel : IDialogWindowController
{
    public enum DialogType
    {
        Connection,
        Messages,
        NoFuel,
        AskFoeFuel,
    }

    private IDialogWindowView _view;
    private Action _closeCallback;

    /// <summary>
    /// closeCallback is optional and runs only when the Messages panel is closed through
    /// OnMessageBtnClose.
    /// </summary>
    public DialogWindowModel(IDialogWindowView view, Action closeCallback = null)
    {
        _view = view;
        _view.Init(this);
        _closeCallback = closeCallback;
    }

    public void SetPanel(DialogType type, bool show)
    {
        _view.SetPanel(type, show);
    }

    public void SetConnectPanel(bool isConnected)
    {
        _view.SetConnectPanel(isConnected);
    }

    #region InterfacesImplementation

    public void OnMessageBtnClose()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        // The callback runs before the Messages panel is hidden.
        if (_closeCallback != null)
            _closeCallback.Invoke();
        SetPanel(DialogType.Messages, false);
    }

    public void OnNoFuelBtnClose()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        SetPanel(DialogType.NoFuel, false);
    }

    public void OnNoFuelBtnGet()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.ShowFuelPanel();
    }

    public void OnNoFuelBtnAsk()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.SetPanel(DialogType.AskFoeFuel, true);
    }

    public void OnAskBtnClose()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.SetPanel(DialogType.AskFoeFuel, false);
    }

    public void OnConnectBtnClose()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.SetPanel(DialogType.Connection, false);
    }

    #endregion
}
