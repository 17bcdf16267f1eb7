/*
 * Defines the in-game HUD as a view and controller pair. The controller takes the pause, audio,
 * home, restart, resume, fuel and share clicks. The view receives bar fills, currency text,
 * progress thumbs, the result, revive, booster and pause panels, and Vector2 positions for candy,
 * skills and effects. The view gets its controller through Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public interface IGUIView
{
    void Init(IGUIController controller);

    /// <summary>
    /// Two overloads; only the second also passes a float alongside the bool.
    /// </summary>
    void SetHealthBar(bool car);
    void SetHealthBar(float f, bool car);
    void SetRefreshBar(float f);
    void SetBerserkerBar(float f);
    void SetTurboBar(float f);
    void SetRepairBar(float f);
    void SetCurrencyText(string text);
    void SetPlayerProgress(float position);
    void SetResultPanel(bool enable, float time);
    void SetBoosterPanel(bool enable);
    void SetRevivePanel(bool enable, int price);
    /// <summary>
    /// Result payment takes separate integer counts for enemies, distance, collected items and
    /// days, plus a float timeToShow.
    /// </summary>
    void SetResultPayment(int enemy, int distance, int collected, int days, float timeToShow);
    void SetPausePanel(bool enable);
    void SetMusicBtn(bool toggle);
    void SetSoundBtn(bool toggle);
    void SetResultDistanceSlider(float distance, float finish);
    void SetPlayerThumb(float from, float to, float max);
    void SetFriendsThumb(float maxPos);
    void SetEndlessProgress(int currentScore, int bestScore);
    void SetPauseBtnDisable();
    void ShowDialogWindow(DialogWindowModel.DialogType type);
    void ShowGetCoinsAndFuelWindow(bool isShowCurrency = true);
    void ShowBestResult();
    void SetBestThumb(float pos, float maxPos);
    void SetEndlessResult(float best);

    void SetCandy(Vector2 pos);
    void SetBerserk(Vector2 pos);
    void SetTurbo(Vector2 pos);
    void SetRepair(Vector2 pos);
    void SetAirStrike(Vector2 pos);
    void SetThunderstorm(Vector2 pos);
    void SetDrones(Vector2 pos);
    void SetPepper(Vector2 pos);
    void SetDoubleCoins(Vector2 pos);
    void SetBallFall(Vector2 pos);
    void ResetRevive();
    void SetSkillGuiBar(float f, string type);
    /// <summary>
    /// The flag is passed by ref, so the view can write back to the caller's variable; a slider
    /// Image and a Callback are also supplied.
    /// </summary>
    void SetSkillGuiBar(float f, string type, ref bool value, Image slider,Action Callback);
}

public interface IGUIController
{
    void OnGoClick();
    void OnPauseClick();
    void OnMusicClick();
    void OnSoundClick();
    void OnHomeClick();
    void OnRestartClick();
    void OnResumeClick();
    void OnFuelClick();
    void OnShareClick();
    void Restart();
}
