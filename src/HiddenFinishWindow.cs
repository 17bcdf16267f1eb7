/*
 * Shows an offer window with a five-second countdown. Enabling it wires both buttons and starts a
 * coroutine that rewrites the timer text every frame. A buy click asks HiddenLogic to buy time,
 * passing OnExitGameButton as a callback, and then closes the window. An exit click, or no click
 * within 5.5 seconds, runs CloseGame(false, true) and closes the window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HiddenFinishWindow : MonoBehaviour
{
    [SerializeField] private Button _buyTimeButton;
    [SerializeField] private Button _exitGameButton;
    [SerializeField] private Text _textTimer;
    [SerializeField] private HiddenLogic _hiddenLogic;
    [SerializeField] private HiddenConfig _hiddenConfig;
    private bool _clickedYes;

    void OnEnable()
    {
        _buyTimeButton.onClick.AddListener(OnBuyTimeClick);
        _exitGameButton.onClick.AddListener(OnExitGameButton);
        _clickedYes = false;
        StartCoroutine(WaitForTimer());
    }

    IEnumerator WaitForTimer()
    {
        var time = 0.0f;
        int showTime;
        while (!_clickedYes)
        {
            time += Time.deltaTime;
            // Truncation toward zero shifts the display; for example, time 0.2 gives 4+1 and shows
            // "00:05", and time 5.2 gives 0+1 and shows "00:01" until the 5.5-second cutoff.
            showTime = (int) (5.0f - time) + 1;
            _textTimer.text = "00:" + (showTime >= 10 ? showTime.ToString() : "0" + showTime.ToString());
            if (time > 5.5f)
            {
                OnExitGameButton();
                break;
            } 
            yield return 0;
        }
    }

    void OnDisable()
    {
        // Close deactivates the object, which runs this method and stops the coroutine, so the
        // next OnEnable does not stack listeners or timers.
        _buyTimeButton.onClick.RemoveAllListeners();
        _exitGameButton.onClick.RemoveListener(OnExitGameButton);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnBuyTimeClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _clickedYes = true;
        _hiddenLogic.BuyTime(true, OnExitGameButton);
        Close();
    }

    public void OnExitGameButton()
    {
        _hiddenLogic.CloseGame(false, true);
        Close();
    }

    void Update()
    {
    }
}
