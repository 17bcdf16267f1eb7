/*
 * Runs a race tutorial in phases: a single jump, a double jump, then shooting, and skips it
 * entirely if progress records the race tutorial or either skill as already shown. Static trigger
 * actions fired elsewhere move it into the jump or shoot phase. The component then listens to the
 * GUI messenger's jump and fire button events, toggles hint objects and switches the level
 * generator's pattern. Handlers add and remove themselves from those events as the phase changes.
 * Shooting stays off on the player until the second shot, which marks the tutorial shown and stops
 * pattern looping.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialRace : MonoBehaviour
{
    /// <summary>
    /// These start as empty delegates, so callers can invoke them without a null check.
    /// </summary>
    public static Action OnJumpTrigger = () => { };
    public static Action OnShootTrigger = () => { };

    public GameObject jumpAnim;
    public GameObject jumpSingle;
    public GameObject jumpDouble;

    public GameObject shootAnimLoaded;
    public GameObject shootAnimRecharge;

    private IGUIControllsMessenger p_guiMessanger;

    /// <summary>
    /// Found by type on first access and cached, and searched for again on later accesses if none
    /// was found.
    /// </summary>
    private IGUIControllsMessenger guiMessenger
    {
        get
        {
            if (p_guiMessanger == null)
            {
                p_guiMessanger = FindObjectOfType<IGUIControllsMessenger>();
                return p_guiMessanger;
            }

            return p_guiMessanger;
        }
    }

    private LevelGenerator generator
    {
        get
        {
            return RaceLogic.instance.generator;
        }
    }

    private int _countOfShoots = 0;

    private enum Phase
    {
        None,
        JumpSingle,
        JumpDouble,
        Shoot
    }

    [SerializeField]
    private Phase tutorialPhase;

    void OnEnable()
    {
        // Handlers are subscribed before the skip check, and OnDisable removes them again when the
        // object deactivates itself.
        OnJumpTrigger += OnJumpMarker;
        OnShootTrigger += OnShootMarker;

        if (Progress.tutorial.isRaceShown || Progress.tutorial.isJump || Progress.tutorial.isShoot)
        {
            gameObject.SetActive(false);
            return;
        }

        RaceLogic.instance.player.canShoot = false;

        _countOfShoots = 0;
        tutorialPhase = Phase.None;
        StartCoroutine(WaitForFirstPattern());
    }

    private void OnShootMarker()
    {
        // Any phase other than Shoot switches to shooting, even in the middle of the jump steps,
        // and repeated triggers are ignored so the fire handler is added only once.
        if (tutorialPhase != Phase.Shoot)
        {
            tutorialPhase = Phase.Shoot;
            shootAnimLoaded.SetActive(true);
            guiMessenger.OnFireButtonClicked += OnShootClicked;
        }
    }

    private void OnJumpMarker()
    {
        // Jumping starts only from None, so a repeated trigger does not add a second jump handler.
        if (tutorialPhase == Phase.None)
        {
            tutorialPhase = Phase.JumpSingle;
            jumpAnim.SetActive(true);
            OnJumpStarted();
        }
    }

    IEnumerator WaitForFirstPattern()
    {
        // The shoot hints are hidden one frame after enable.
        yield return null;
        OnGameTutorialStarted();
    }

    void OnDisable()
    {
        OnJumpTrigger -= OnJumpMarker;
        OnShootTrigger -= OnShootMarker;
    }

    public void OnGameTutorialStarted()
    {
        shootAnimLoaded.SetActive(false);
        shootAnimRecharge.SetActive(false);
    }

    void OnJumpStarted()
    {
        guiMessenger.OnJumpButtonClicked += OnJumpClicked;

        // The first task pattern loops until a successful double jump switches it to part two.
        generator.currentPattern = "Pattern_Pat_first_task_Part_01";
        generator.patternIsLooped = true;
    }


    private IEnumerator iJump;

    /// <summary>
    /// In JumpSingle, the first press hides the hint and unsubscribes, then 0.8 s later shows the
    /// double-jump hint and subscribes again. In JumpDouble, a press with no timer pending starts a
    /// 1 s timer, and a second press before it expires counts as the double jump: it stops
    /// listening and moves to part two of the pattern. If the timer expires first, the hint shows
    /// again and the next press restarts it.
    /// </summary>
    void OnJumpClicked()
    {
        if (tutorialPhase == Phase.JumpSingle)
        {
            jumpAnim.SetActive(false);
            if (iJump == null)
            {
                guiMessenger.OnJumpButtonClicked -= OnJumpClicked;
                iJump = RunInTime(() =>
                {
                    jumpSingle.SetActive(false);
                    jumpDouble.SetActive(true);
                    jumpAnim.SetActive(true);
                    tutorialPhase = Phase.JumpDouble;
                    guiMessenger.OnJumpButtonClicked += OnJumpClicked;
                    iJump = null;
                },
                0.8f);

                StartCoroutine(iJump);
            }
        }
        else if (tutorialPhase == Phase.JumpDouble)
        {
            if (iJump == null)
            {
                iJump = RunInTime(() =>
                {
                    jumpSingle.SetActive(false);
                    jumpDouble.SetActive(true);
                    jumpAnim.SetActive(true);
                    tutorialPhase = Phase.JumpDouble;
                    iJump = null;
                },
                1);


                StartCoroutine(iJump);
            }
            else
            {

                guiMessenger.OnJumpButtonClicked -= OnJumpClicked;

                StopCoroutine(iJump);
                iJump = null;
                jumpAnim.SetActive(false);
                generator.currentPattern = "Pattern_Pat_first_task_Part_02";
            }
        }

    }

    /// <summary>
    /// Counts down with unscaled time, so the delay runs even when timeScale is zero; for dt 0.8 at
    /// 60 fps it ends after about 48 frames.
    /// </summary>
    IEnumerator RunInTime(Action act, float dt)
    {
        while (dt > 0)
        {
            dt -= Time.unscaledDeltaTime;
            yield return null;
        }
        act();
    }

    void OnShootClicked()
    {
        // The first shot unsubscribes and waits for the weapon to rearm, and the second shot
        // finishes the tutorial.
        _countOfShoots++;

        shootAnimLoaded.SetActive(false);
        if (_countOfShoots == 1)
        {
            guiMessenger.OnFireButtonClicked -= OnShootClicked;
            shootAnimRecharge.SetActive(true);
            IGUIControllsMessenger.OnWeaponRearmChangedAct += OnRearmChanged;
        }
        else
        {
            FinishTutorial();
        }

    }

    void OnRearmChanged(float value)
    {
        // Called on every rearm update, but only a value of 1 or more brings back the loaded hint
        // and the fire handler.
        if (value >= 1f)
        {
            IGUIControllsMessenger.OnWeaponRearmChangedAct -= OnRearmChanged;
            shootAnimRecharge.gameObject.SetActive(false);
            shootAnimLoaded.gameObject.SetActive(true);
            guiMessenger.OnFireButtonClicked += OnShootClicked;
        }
    }

    void FinishTutorial()
    {
        Progress.tutorial.isRaceShown = true;
        RaceLogic.instance.player.canShoot = true;
        generator.patternIsLooped = false;
        guiMessenger.OnFireButtonClicked -= OnShootClicked;
    }


}
