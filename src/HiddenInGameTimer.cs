/*
 * Counts elapsed play time up from zero and sends the whole seconds left against _timeForGame to a
 * listener each frame, pausing while the owning logic flags a video. Below fifteen seconds it
 * starts a coroutine that plays an alarm sound and a clock shake animation, and rising back above
 * fifteen cancels them. When time runs out it stops the alarm, invokes OnTimeOverAct and halts.
 * Other code lengthens or shortens the round by moving the elapsed counter, and a one-second flag
 * marks penalties for the listener.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HiddenInGameTimer : MonoBehaviour
{
    [SerializeField] private Animation _timerAnim;
    [SerializeField] private HiddenLogic _logic;
    private bool _timerIsShaking
    {
        get { return _isTimerShaking; }
        set { _isTimerShaking = value; }
    }
    [SerializeField] private float _timeForGame;
    [SerializeField] private float _gameTimer;
    private bool _isGoing;
    private bool _isTimerShaking;
    /// <summary>
    /// Both callbacks default to empty delegates, so Update can invoke them before any subscriber
    /// assigns one.
    /// </summary>
    public Action OnTimeOverAct = () => { };
    public Action<int, bool> OnTimeChangedAct = (i, b) => { };

    
    /// <summary>
    /// With reset false the elapsed time is kept, so a paused round resumes where it stopped.
    /// </summary>
    public void StartTimer(bool reset = true)
    {
        if (reset)
        {
            _gameTimer = 0f;
        }
        _isGoing = true;
        _timerIsShaking = false;
    }

    public void StopTimer()
    {
        StopMusic();
        _isGoing = false;
        try
        {
            if (timerTickCoroutine != null)
                StopCoroutine(timerTickCoroutine);
        }
        catch (Exception)
        {
            
        }
    }


    private void OnDisable()
    {
    }

    private void Update()
    {
        if (!_isGoing)
            return;

        if (_logic.gameIsVideo)
            return;
            
        _gameTimer += Time.deltaTime;

        // The cast truncates toward zero: with _timeForGame 60 and _gameTimer 46.3, timeLeft is
        // 13, which starts the alarm below.
        int timeLeft = (int)(_timeForGame - _gameTimer);

        OnTimeChangedAct(timeLeft, color);

        // At exactly 15 neither this branch nor the next one runs, so the current alarm state is
        // kept.
        if(timeLeft < 15 && !_timerIsShaking)
        {
            if (timerTickCoroutine != null)
                StopCoroutine(timerTickCoroutine);

            timerTickCoroutine = StartCoroutine(TickTick());
            _timerIsShaking = true;
        }

        if(timeLeft > 15 && _timerIsShaking)
        {
            StopCoroutine(timerTickCoroutine);
            StopMusic();
            _timerIsShaking = false;
            _timerAnim.Stop("clock_anim");
        }

        // A remainder between 0 and 1 second truncates to 0, so the round ends up to a second
        // before elapsed time reaches _timeForGame.
        if (timeLeft > 0)
            return;
        
        StopCoroutine(timerTickCoroutine);
        StopMusic();
        OnTimeOverAct();
        StopTimer();
    }

    public void StopMusic()
    {
        if(audioAction != null)
            audioAction.Stop ();
    }

    private Coroutine timerTickCoroutine = null;

    AudioAction audioAction;
    private IEnumerator TickTick()
    {
        audioAction = Audio.GetAction(Audio.Action.OnAlarm);
        audioAction.clips[0].loop = false;
        audioAction.InvokeAction();
        _timerAnim.Play("clock_anim");
        yield return new WaitForSeconds(audioAction.clips[0].clip.length);   

        audioAction.InvokeAction();
        _timerIsShaking = true;
        _timerAnim.Play("clock_anim");
        yield return new WaitForSeconds(2);
    }

    private bool color = false;

    public void SetWhiteColor()
    {
        color = false;
    }

    /// <summary>
    /// Elapsed time moves backwards, so a positive count grants extra seconds; the alarm state is
    /// left for Update to clear once timeLeft exceeds 15.
    /// </summary>
    public void AddTime(float buyTimeCount)
    {
        _gameTimer -= buyTimeCount;
        _isGoing = true;
    }

    /// <summary>
    /// This is the penalty path: it advances elapsed time and raises the color flag for one second
    /// through ColorChange, and Update forwards that flag with each tick.
    /// </summary>
    public void MinusTime(float minusTimeCount)
    {
        _gameTimer += minusTimeCount;
        _isGoing = true;

        StartCoroutine(ColorChange());
    }

    private IEnumerator ColorChange()
    {
        color = true;
        float timer = 0;
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        color = false;
    }
}
