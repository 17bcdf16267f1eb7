/*
 * Displays one achievement slot: its icon, localized name and description, reward, and a progress
 * bar, plus a button to claim the reward. The controller calls Init with a slot number from 1 to
 * 3, and Init reads that slot's saved name from Progress. Every 60 frames, Update redraws the
 * progress from the slot's saved counter and reveals the take button once the target is reached.
 * Pressing the button pays the reward into Progress and asks the controller to roll a new
 * achievement, which calls Init on this panel again.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsNew_Panel : MonoBehaviour
{
    public Button TakeBtn;
    public List<GameObject> Icos;
    public Text Name;
    public Text Info;
    public Text WinCounter;
    public Image ProgressImg;
    public GameObject RevardCoinsObj;
    public Text RevardCoinsText;
    public GameObject RevardKeysObj;
    public Text RevardKeysText;
    public GameObject RevardFuelObj;
    public Text RevardFuelText;

    /// <summary>
    /// Reward kind, amount and target are cached from the config entry in Init, so PressTakeRevard
    /// and Update need no lookup.
    /// </summary>
    private AchievementsNew_Config.AchRewardType _tupe;
    private int _pos;
    private AchievementsNew_Controller _controller;
    private int _rewardValue;
    private int _toWinValue;
    /// <summary>
    /// Set once the take button has been shown, so Update does not show it again until the reward
    /// is taken or the panel re-initialises.
    /// </summary>
    private bool _rewardVisible;

    private int counter;

    //**************************************************
    //**************************************************
    void OnEnable()
    {
        TakeBtn.onClick.AddListener(PressTakeRevard);
        _rewardVisible = false;
        // Setting the counter to 60 and calling Update at once lets the first call reach 61 and
        // redraw immediately instead of waiting 60 frames.
        counter = 60;
        Update();
    }

    //**************************************************
    //**************************************************
    public void ReTranslate()
    {
        int Index = 0;
        // Index stays 0, the first config entry, if the slot number is not 1–3.
        switch (_pos)
        {
            case 1:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName1);
                break;
            case 2:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName2);
                break;
            case 3:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName3);
                break;
        }


        AchievementsNew_Config.Ach TmpAch = AchievementsNew_Config.instance.Achievs[Index];

        Dictionary<string, string> localized = LocalizationManagerSyveLix.instance.currentlyLanguageDatabase;
        string value;
        // The achievement's name doubles as its localization key; when it has no translation, the
        // raw name is shown.
        bool isContainKey = localized.TryGetValue(TmpAch.Name, out value);
        if (isContainKey)
        {
            Name.text = value;
        }
        else
        {
            Name.text = TmpAch.Name;
        }

        isContainKey = false;
        isContainKey = localized.TryGetValue(TmpAch.Description, out value);
        if (isContainKey)
        {
            // A "*" in the description is replaced with the target count, so Init must set
            // _toWinValue before it calls this method.
            Info.text = value.Replace("*", _toWinValue.ToString());
        }
        else
        {
            Info.text = TmpAch.Description;
            Info.text = Info.text.Replace("*", _toWinValue.ToString());
        }
    }

    //**************************************************
    //**************************************************
    public int GetNumToWin()
    {
        return _toWinValue;
    }

    //**************************************************
    //**************************************************
    public void Init(AchievementsNew_Controller controller, int pos)
    {
        TakeBtn.gameObject.SetActive(false);
        _rewardVisible = false;
        // A counter of 60 makes the next Update redraw the progress straight away.
        counter = 60;
        _pos = pos;
        _controller = controller;
        int Index = 0;
        switch (pos)
        {
            case 1:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName1);
                break;
            case 2:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName2);
                break;
            case 3:
                Index = AchievementsNew_Config.instance.GetIndexByName(Progress.achievements.CurrentAchName3);
                break;
        }


        AchievementsNew_Config.Ach TmpAch = AchievementsNew_Config.instance.Achievs[Index];

        _rewardValue = TmpAch.RewardValue;
        _toWinValue = TmpAch.ValueToWin;
        _tupe = TmpAch.RewardType;

        int len = Icos.Count;
        // The icon list is indexed like the config list: only the icon at the achievement's config
        // index is left active.
        for (int i = 0; i < len; i++)
        {
            Icos[i].SetActive(false);
            if (i == Index)
                Icos[i].SetActive(true);
        }

        ReTranslate();

        WinCounter.text = _toWinValue.ToString();
        ProgressImg.fillAmount = 0.0f;

        RevardCoinsObj.SetActive(false);
        RevardKeysObj.SetActive(false);
        RevardFuelObj.SetActive(false);

        // Each reward widget is hidden first, so only the one matching the reward type shows; any
        // other type shows none.
        switch (TmpAch.RewardType)
        {
            case AchievementsNew_Config.AchRewardType.Coins:
                RevardCoinsObj.SetActive(true);
                RevardCoinsText.text = TmpAch.RewardValue.ToString();
                break;
            case AchievementsNew_Config.AchRewardType.Keys:
                RevardKeysObj.SetActive(true);
                RevardKeysText.text = TmpAch.RewardValue.ToString();
                break;
            case AchievementsNew_Config.AchRewardType.Fuel:
                RevardFuelObj.SetActive(true);
                RevardFuelText.text = TmpAch.RewardValue.ToString();
                break;
        }

    }

    //**************************************************
    //**************************************************
    private void PressTakeRevard()
    {
        switch (_tupe)
        {
            case AchievementsNew_Config.AchRewardType.Coins:
                Progress.game.currency += _rewardValue;
                break;
            case AchievementsNew_Config.AchRewardType.Keys:
                Progress.game.goldenKeys += _rewardValue;
                // After a reward of keys, the controller re-applies the office suit.
                _controller.ReInitSuit();
                break;
            case AchievementsNew_Config.AchRewardType.Fuel:
                GameEnergy.AddFuel(_rewardValue);
                InterfaceControllersView.OnFuelChangedAct();
                GameEnergy.SetAdvertTime();
                break;
        }

        if (InterfaceControllersView.OnCurrencyChangedAct != null)
            InterfaceControllersView.OnCurrencyChangedAct();


        // TakePress re-rolls this slot and calls Init, which sets the counter to 60. The counter
        // is set to 0 afterwards, so the next progress redraw waits a full 60 frames.
        _controller.TakePress(_pos);
        TakeBtn.gameObject.SetActive(false);
        _rewardVisible = false;
        counter = 0;
    }

    //**************************************************
    //**************************************************
    void Update()
    {
        counter++;
        if (counter >= 60)
        {
            // Fill is progress over target: 3 of 10 gives 0.3. The slot counter is reset to 0 on
            // each new roll, so a fresh slot starts empty.
            if (_pos == 1)
                ProgressImg.fillAmount = (float)Progress.achievements.CounterAch1 / (float)_toWinValue;
            else if (_pos == 2)
                ProgressImg.fillAmount = (float)Progress.achievements.CounterAch2 / (float)_toWinValue;
            else if (_pos == 3)
                ProgressImg.fillAmount = (float)Progress.achievements.CounterAch3 / (float)_toWinValue;

            if (!_rewardVisible)
            {
                if ((_pos == 1 && Progress.achievements.CounterAch1 >= _toWinValue) ||
                    (_pos == 2 && Progress.achievements.CounterAch2 >= _toWinValue) ||
                    (_pos == 3 && Progress.achievements.CounterAch3 >= _toWinValue))
                {
                    TakeBtn.gameObject.SetActive(true);
                    _rewardVisible = true;
                }
            }

            counter = 0;
        }
    }

    //**************************************************
    //**************************************************
    void OnDisable()
    {
        TakeBtn.onClick.RemoveAllListeners();
    }
}
