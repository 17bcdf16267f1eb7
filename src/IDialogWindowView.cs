/*
 * Splits a dialog window into a view, which shows panels by DialogWindowModel.DialogType, and a
 * controller that handles its close, fuel and ask buttons; the view receives its controller
 * through Init.
 */
using UnityEngine;

//Basic Interface
public interface IDialogWindowView
{
    void Init(IDialogWindowController controller);
    void SetPanel(DialogWindowModel.DialogType type, bool show);
    void ShowFuelPanel();
    void SetConnectPanel(bool isConnected);
}

public interface IDialogWindowController
{
    void OnMessageBtnClose();
    void OnNoFuelBtnClose();
    void OnNoFuelBtnGet();
    void OnNoFuelBtnAsk();
    void OnAskBtnClose();
    void OnConnectBtnClose();
}
