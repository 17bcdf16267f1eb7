/*
 * Shows a one-time revive tutorial that pauses the game once the revive button has appeared and
 * its Animation has stopped playing. It runs only when progress reports at least two days and the
 * tutorial has not been shown yet. While it is open, the button pulses in scale and a static flag
 * reports the panel as active. Clicking revive, or a quit action during a race, closes it,
 * restores the time scale and marks the tutorial shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialRevive : MonoBehaviour
{
    public Button revive;
    public Image back;
    public GameObject window;

    public static bool isRevivePanelActive = false;

    void Start()
    {
        if (Progress.statistics.days < 2 || Progress.tutorial.isReviveShown)
        {
            gameObject.SetActive(false);
            return;
        }
        StartCoroutine(CheckRevive());
    }

    void OnEnable()
    {
        QuitGame.OnQuitAction += QuitAction;
    }

    void OnDisable()
    {
        QuitGame.OnQuitAction -= QuitAction;
    }

    void QuitAction()
    {
        if (Game.currentState == Game.gameState.Race && window.gameObject.activeSelf)
        {
            Close();
        }
    }

    #region Animation

    private IEnumerator animate;

    private IEnumerator CheckRevive()
    {
        while (revive.gameObject.activeSelf == false)
        {
            yield return null;
        }
        var clip = revive.gameObject.GetComponent<Animation>();
        // A frame is skipped before isPlaying is polled.
        yield return null;
        while (clip.isPlaying)
        {
            yield return null;
        }
        ShowTutorial();
    }

    public void ShowTutorial()
    {
        isRevivePanelActive = true;
        revive.onClick.AddListener(OnReviveClick);
        // The pulse coroutine keeps running at timeScale zero because it steps once per frame and
        // does not use time.
        Time.timeScale = 0;
        back.gameObject.SetActive(true);
        window.SetActive(true);
        animate = AnimateRevive();
        StartCoroutine(animate);
    }

    void OnReviveClick()
    {
        revive.onClick.RemoveListener(OnReviveClick);
        Close();
    }

    IEnumerator AnimateRevive()
    {
        var rtransform = revive.GetComponent<RectTransform>();
        Vector2 originalScale = rtransform.localScale;
        Vector2 current = originalScale;
        bool scaleUp = true;
        while (true)
        {
            // The scale changes by 0.01 per frame: from 1 it grows past 1.14, then shrinks below
            // 1, so it swings between about 0.99 and 1.15.
            current += (scaleUp ? 1f : -1f) * Vector2.one * 0.01f;
            rtransform.localScale = current;
            if (originalScale.x * 1.14f < current.x || current.x < originalScale.x)
                scaleUp = !scaleUp;
            yield return 0;
        }
    }

    #endregion

    public void Close()
    {
        isRevivePanelActive = false;
        if (animate != null)
        {
            StopCoroutine(animate);
        }
        if (!Progress.tutorial.isReviveShown)
        {
            Progress.tutorial.isReviveShown = true;
        }
        // Resets timeScale to 1 and does not restore any earlier value.
        Time.timeScale = 1;
        back.gameObject.SetActive(false);
        window.gameObject.SetActive(false);
    }
}
