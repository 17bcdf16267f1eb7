/*
 * Keeps three achievement slots filled and shows them in a slide-in window. Start reads the saved
 * slot names from Progress, rolls a new achievement for any empty slot, and binds each
 * AchievementsNew_Panel to its slot number. RegenerateAch picks a random entry from
 * AchievementsNew_Config, re-rolls it by calling itself until it passes the filters, then saves
 * the name, resets that slot's progress counter and re-initialises the panel. A panel calls
 * TakePress after its reward is paid, which rolls a new entry for that slot. Every 60 frames,
 * Update turns on the "new" marker while any slot has reached its target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Audio;


public class AchievementsNew_Controller : MonoBehaviour
{
    /// <summary>
    /// Only used to refresh the suit after a reward of keys is paid.
    /// </summary>
    public OfficeSuitsModel OffceSuitModelController;
    public Button ShowBut;
    public Button CloseBtn;
    public GameObject MarkerNew;
    public Animator ShowAnimator;

    public AchievementsNew_Panel Panel1;
    public AchievementsNew_Panel Panel2;
    public AchievementsNew_Panel Panel3;

    /// <summary>
    /// Local copies of the saved slot names; the duplicate and boss checks in RegenerateAch read
    /// these, so they must match Progress after each roll.
    /// </summary>
    private string _currentAchName1 = "";
    private string _currentAchName2 = "";
    private string _currentAchName3 = "";

    private int is_on = Animator.StringToHash("is_on");

    /// <summary>
    /// Recursion depth of the current RegenerateAch roll. It must be reset to 0 before each
    /// top-level call; past 20, the duplicate, difficulty and ownership filters stop rejecting
    /// candidates.
    /// </summary>
    private int CountToGnr;

    /// <summary>
    /// Frame counter that limits the marker check in Update to once every 60 frames.
    /// </summary>
    private int counter;

    //**************************************************
    //**************************************************
    void Start()
    {
        _currentAchName1 = Progress.achievements.CurrentAchName1;
        _currentAchName2 = Progress.achievements.CurrentAchName2;
        _currentAchName3 = Progress.achievements.CurrentAchName3;
        // Each empty slot is filled in turn, so the duplicate check for slots 2 and 3 already sees
        // the earlier new picks.
        CountToGnr = 0;
        if (_currentAchName1 == "")
            RegenerateAch(1);

        CountToGnr = 0;
        if (_currentAchName2 == "")
            RegenerateAch(2);


        CountToGnr = 0;
        if (_currentAchName3 == "")
            RegenerateAch(3);

        ShowBut.onClick.AddListener(Show);


        // Panels are bound after the rolls, so each one reads a filled slot name from Progress.
        Panel1.Init(this, 1);
        Panel2.Init(this, 2);
        Panel3.Init(this, 3);

        MarkerNew.SetActive(false);     
    }

    //**************************************************
    //**************************************************
    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so a disabled window does not re-translate its
        // panels.
        SettingsWindowModel.changeLanguage += RefreshLanguege;
    }

    private void RefreshLanguege()
    {
        Panel1.ReTranslate();
        Panel2.ReTranslate();
        Panel3.ReTranslate();
    }


    //**************************************************
    //**************************************************
    public void Show()
    {
        Audio.PlayAction(Audio.Action.OnClick);

        ShowAnimator.SetBool(is_on, true);
        // ClosePress removes every listener again, so the close button only acts while the window
        // is open.
        CloseBtn.onClick.AddListener(ClosePress);
    }

    //**************************************************
    //**************************************************
    void ClosePress()
    {
        Audio.PlayAction(Audio.Action.OnClick);

        ShowAnimator.SetBool(is_on, false);
        CloseBtn.onClick.RemoveAllListeners();
    }

    //**************************************************
    //**************************************************
    public void TakePress(int pos)
    {
        Audio.PlayAction(Audio.Action.OnBuyItem);

        // Starts a fresh roll, so the 20-attempt limit applies to this slot's roll alone.
        CountToGnr = 0;
        RegenerateAch(pos);

    }



    //**************************************************
    //**************************************************
    public void ReInitSuit()
    {
        OffceSuitModelController.ChangeSuit("");
    }


    //**************************************************
    //**************************************************
    private void RegenerateAch(int pos)
    {
        // Each recursive re-roll raises this depth, which loosens the filters once it passes 20.
        CountToGnr++;
        List<AchievementsNew_Config.Ach> TmpList = AchievementsNew_Config.instance.Achievs;
        AchievementsNew_Config.AchDifficulty CurLevel = AchievementsNew_Config.AchDifficulty.Easy;

        // The checks run in order and the last true flag wins: if Level3 is unlocked, the level is
        // Hard whatever the other flags say.
        if (Progress.game.gameLevels["Level1"])
            CurLevel = AchievementsNew_Config.AchDifficulty.Easy;
        if (Progress.game.gameLevels["Level2"])
            CurLevel = AchievementsNew_Config.AchDifficulty.Medium;
        if (Progress.game.gameLevels["Level3"])
            CurLevel = AchievementsNew_Config.AchDifficulty.Hard;



        bool FindAch = false;
        int len = TmpList.Count;
        //----------------------------   
        int chanseCount = 1000 / len;
        int cCounter = 0;
        int randAch = UnityEngine.Random.Range(0, 1000);
        int resAch = 0;

        for (int i = 0; i < len; i++)
        {
            if (randAch >= cCounter && randAch < cCounter + chanseCount)
            {
                resAch = i;
                break;
            }
            cCounter += chanseCount;
        }

        // Entries whose type or reward is disabled are always rolled again, whatever the depth.
        if (TmpList[resAch].Type == AchievementsNew_Config.AchType.Disable || TmpList[resAch].RewardType == AchievementsNew_Config.AchRewardType.Disable)
        {
            RegenerateAch(pos);
            return;
        }

        //-----------------------------
        // атешменты не должны быть такими же
        if ((AchievementsNew_Config.instance.GetIndexByName(_currentAchName1) == resAch
         || AchievementsNew_Config.instance.GetIndexByName(_currentAchName2) == resAch
         || AchievementsNew_Config.instance.GetIndexByName(_currentAchName3) == resAch)
         && CountToGnr <= 20)
        {
            RegenerateAch(pos);
            return;
        }


        // The boss entries occupy indices 14 to 18 in the config list.
        if (resAch >= 14 && resAch <= 18) // это атешменты босов
        {
            // проверка что не 2 босса одновременно
            if ( (pos != 1 && IsBossAch(_currentAchName1))
              || (pos != 2 && IsBossAch(_currentAchName2))
              || (pos != 3 && IsBossAch(_currentAchName3)))
            {
                RegenerateAch(pos);
                return;
            }

            // поскольку атр босов повторяется - срандомить не получиться Пишим проверку
            switch (Progress.achievements.LastDeathBossNum)
            {

                case 0:
                    resAch = 14;
                    break;
                case 1:
                    resAch = 15;
                    break;
                case 2:
                    resAch = 16;
                    break;
                case 3:
                    resAch = 17;
                    break;
                case 4:
                    resAch = 18;
                    break;
                default:
                    RegenerateAch(pos);
                    return;
            }

        }


        //----------------------------
        // подбор уровня сложности
        len = TmpList[resAch].DifficultyList.Count;
        // The entry is accepted if any of its listed difficulties matches the current level, or
        // unconditionally once the depth is past 20.
        for (int i = 0; i < len; i++)
        {
            if (TmpList[resAch].DifficultyList[i] == CurLevel || CountToGnr>20)
                FindAch = true;
        }

        if (!FindAch)
        {
            RegenerateAch(pos);
            return;
        }


        //----------------------------
        // Amigo - не должен быть открыт
        if (TmpList[resAch].Name == "Amigo")
        {
            FindAch = false;
            // Amigo is kept only while at least one suit in boughtSuits is still unbought.
            len = Progress.Player.boughtSuits.list.Count;
            for (int i = 0; i < len; i++)
            {
                if (Progress.Player.boughtSuits.list[i].value == false || CountToGnr > 20)
                    FindAch = true;
            }

            if (!FindAch)
            {
                RegenerateAch(pos);
                return;
            }
        }
        //----------------------------
        // GunMaster - не должен быть открыт
        if (TmpList[resAch].Name == "Gun Master")
        {
            FindAch = false;
            // Gun Master is kept only while at least one gun in boughtGuns is still unbought.
            len = Progress.Player.boughtGuns.list.Count;
            for (int i = 0; i < len; i++)
            {
                if (Progress.Player.boughtGuns.list[i].value == false || CountToGnr > 20)
                    FindAch = true;
            }

            if (!FindAch)
            {
                RegenerateAch(pos);
                return;
            }
        }

        //----------------------------
        // Защита портить атешменты
        if (CountToGnr > 20)
            Debug.Log("!!!! ERROR! CountToGnr > 20!!!!");

        //   сохраняем прогресс
        switch (pos)
        {
            case 1:
                {
                    _currentAchName1 = TmpList[resAch].Name;
                    Progress.achievements.CurrentAchName1 = _currentAchName1;
                    // The slot's progress counter restarts at 0 for the new achievement, and Init
                    // then redraws the panel from the saved name.
                    Progress.achievements.CounterAch1 = 0;
                    Panel1.Init(this, 1);
                    break;
                }
            case 2:
                {
                    _currentAchName2 = TmpList[resAch].Name;
                    Progress.achievements.CurrentAchName2 = _currentAchName2;
                    Progress.achievements.CounterAch2 = 0;
                    Panel2.Init(this, 2);
                    break;
                }
            case 3:
                {
                    _currentAchName3 = TmpList[resAch].Name;
                    Progress.achievements.CurrentAchName3 = _currentAchName3;
                    Progress.achievements.CounterAch3 = 0;
                    Panel3.Init(this, 3);
                    break;
                }
        }

        // считаем количество смертей от атов
        if (resAch >= 14 && resAch <= 18)
            Progress.achievements.LastDeathBossNum++;


        // сохраняем дополнительно
        _currentAchName1 = Progress.achievements.CurrentAchName1;
        _currentAchName2 = Progress.achievements.CurrentAchName2;
        _currentAchName3 = Progress.achievements.CurrentAchName3;

    }

    /// <summary>
    /// True when the name resolves to a config index from 14 to 18, the boss range.
    /// </summary>
    private bool IsBossAch(string name)
    {
        int idx = AchievementsNew_Config.instance.GetIndexByName(name);
        return idx >= 14 && idx <= 18;
    }

    //**************************************************
    //**************************************************
    void Update()
    {
        counter++;
        if (counter >= 60)
        {
            // The marker is shown while any slot's saved counter has reached its panel's target,
            // and hidden once none has.
            if (Progress.achievements.CounterAch1 >= Panel1.GetNumToWin() || Progress.achievements.CounterAch2 >= Panel2.GetNumToWin() ||
                Progress.achievements.CounterAch3 >= Panel3.GetNumToWin())
                MarkerNew.SetActive(true);
            else
                MarkerNew.SetActive(false);
            counter = 0;
        }
    }

    //**************************************************
    //**************************************************
    private void OnDisable()
    {
        SettingsWindowModel.changeLanguage -= RefreshLanguege;
    }
} 
