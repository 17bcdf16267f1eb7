/*
 * Shows the screen before a round: a wait panel with a countdown while MiniGamesTimerManager
 * disallows play, or a play panel whose button moves the logic to the Play phase and closes the
 * window. When Progress.tutorial.isGameMan is false, enabling skips the play panel and starts the
 * tutorial directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManPreGameWindow : MonoBehaviour
{
	[SerializeField] private Transform _waitTransform;
	[SerializeField] private Transform _playTransform;
	[SerializeField] private Button _playButton;
	[SerializeField] private Text _timerMinutesText;
	[SerializeField] private Text _timerSecondsText;
	[SerializeField] private GameManView _gameManView;
	[SerializeField] private GameObject _attemptsPanel;
	[SerializeField] private GameObject totorial;

	private void OnEnable()
	{
		// Added on enable and removed on disable, so the listener is never attached twice.
		_playButton.onClick.AddListener(OnPlayClick);
		if (!Progress.tutorial.isGameMan)
		{
			HidePlayWindow();
			_gameManView.GetLogic().ChangePhaseToPlay();
			_gameManView.ClosePreGameWindow();
			_attemptsPanel.SetActive(true);
			totorial.SetActive(true);

		}
	}

	private void OnDisable()
	{
		_playButton.onClick.RemoveListener(OnPlayClick);
	}

	private void OnPlayClick()
	{
		HidePlayWindow();
		_attemptsPanel.SetActive(true);
		_gameManView.GetLogic().ChangePhaseToPlay();
		_gameManView.ClosePreGameWindow();
	}
	
	private void UpdateTimerText()
	{
		double timeLeft = MiniGamesTimerManager.Instance.TimeLeftForGameMan();
		// Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as 02 and 05.
		int minutes = (int) (timeLeft / 60);
		int seconds = (int) (timeLeft % 60);
		string minutesStr = minutes >= 10 ? minutes.ToString() : "0" + minutes.ToString();
		string secondsStr = seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString();
		_timerMinutesText.text = minutesStr;
		_timerSecondsText.text = secondsStr;
	}

	private void SetupWaitWindow()
	{
		_waitTransform.gameObject.SetActive(true);
		_attemptsPanel.SetActive(false);
		StartCoroutine(WaitForEnoughTime());
	}

	IEnumerator WaitForEnoughTime()
	{
		// Polls every second without stopping; once play is allowed it calls SetupPlayWindow on
		// each pass, whose activeSelf check keeps the sound to one play.
		while (true)
		{
			if (MiniGamesTimerManager.Instance.CanPlayGameMan())
			{
				HideWaitWindow();
				SetupPlayWindow();
			}

			UpdateTimerText();
			yield return new WaitForSeconds(1f);
		}
	}

	private void HideWaitWindow()
	{
		_waitTransform.gameObject.SetActive(false);
	}
	
	private void HidePlayWindow()
	{
		_playTransform.gameObject.SetActive(false);
	}

	private void SetupPlayWindow()
	{
		if (!_playTransform.gameObject.activeSelf)
		{
			if (Progress.tutorial.isGameMan)
			{
				_attemptsPanel.SetActive(false);
			}
			Audio.PlayAction(Audio.Action.OnPlayGameMan);
			_playTransform.gameObject.SetActive(true);
		}
	}

	public void OpenKostil()
	{
		// Activates the play panel without the sound and attempts-panel handling of
		// SetupPlayWindow.
		_playTransform.gameObject.SetActive(true);
	}
	
	public void Open()
	{
		// The bool cast checks that the Unity timer object exists; without one the play panel
		// opens directly.
		if ((bool) MiniGamesTimerManager.Instance && !MiniGamesTimerManager.Instance.CanPlayGameMan())
		{
			HidePlayWindow();
			SetupWaitWindow();
		}
		else
		{
			HideWaitWindow();
			SetupPlayWindow();
		}
	}

	public void ShowAttemptsPanel()
	{
		_attemptsPanel.SetActive(true);
	}
	
}
