/*
 * Shows the free candy panel and enforces a 180 second wait between videos. CheckAvailable, run
 * when the panel is set and after a reward, parses the stored watch time and caches it in
 * lastTime. While the panel is active and lastTime is known, each frame shows either the video
 * button or a disabled placeholder with a minutes and seconds countdown. Until a watch time has
 * been parsed, the buttons are left as they are.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class FreeCandyView : MonoBehaviour, IFreeCandyView
{
	private IFreeCandyController _controller;

	[SerializeField]
	private GameObject _mainPanel;

	[SerializeField]
	private GameObject _noVideoPanel;

	[SerializeField]
	private Button _videoBtn;

	[SerializeField]
	private Button _closeCandyBtn;

	[SerializeField]
	private GameObject _videoBtnDisabled;

	private const string dateFormat = "dd.MM HH:mm:ss";

	private DateTime? lastTime;

	private const int secondsToWait = 180;

	public void Init(IFreeCandyController controller)
	{
		_controller = controller;
		AttachEvents();
	}

	public void SetFreeCandyPanel(bool enable)
	{
		_mainPanel.SetActive(enable);
		CheckAvailable();
	}

	public void SetNoVideoPanel(bool enable)
	{
		_noVideoPanel.SetActive(enable);
	}

	public void CheckTimer()
	{
		CheckAvailable();
	}

	private bool CheckAvailable()
	{
		string lastVideoWatchedTime = Progress.game.lastVideoWatchedTime;
		if (string.IsNullOrEmpty(lastVideoWatchedTime))
		{
			return true;
		}
		lastTime = DateTime.ParseExact(lastVideoWatchedTime, "dd.MM HH:mm:ss", CultureInfo.InvariantCulture);
		// ParseExact fills in the current year when the pattern has no year, so a time saved in
		// late December and read in early January lands in the future and is moved back one year.
		if (lastTime.Value > DateTime.Now)
		{
			lastTime = lastTime.Value.AddYears(-1);
		}
		if ((DateTime.Now - lastTime.Value).TotalSeconds >= 180.0)
		{
			return true;
		}
		return false;
	}

	private void Update()
	{
		ShowTimer();
	}

	private void ShowTimer()
	{
		if (!_mainPanel.activeSelf || !lastTime.HasValue)
		{
			return;
		}
		DateTime value = lastTime.Value;
		TimeSpan timeSpan = new DateTime(value.AddSeconds(180.0).Ticks) - DateTime.Now;
		if (timeSpan.TotalSeconds < 0.0)
		{
			if (_videoBtnDisabled.activeSelf)
			{
				_videoBtnDisabled.SetActive(false);
			}
			if (!_videoBtn.gameObject.activeSelf)
			{
				_videoBtn.gameObject.SetActive(true);
			}
			return;
		}
		// The remaining span is turned into a DateTime from its ticks only so that mm:ss formats
		// it; 95 seconds left shows as 01:35.
		DateTime dateTime = new DateTime((lastTime.Value.AddSeconds(180.0) - DateTime.Now).Ticks);
		if (!_videoBtnDisabled.activeSelf)
		{
			_videoBtnDisabled.SetActive(true);
		}
		if (_videoBtn.gameObject.activeSelf)
		{
			_videoBtn.gameObject.SetActive(false);
		}
		_videoBtnDisabled.GetComponentInChildren<Text>().text = dateTime.ToString("mm:ss");
	}

	private void AttachEvents()
	{
		_videoBtn.onClick.AddListener(_controller.OnVideoClick);
		_closeCandyBtn.onClick.AddListener(_controller.OnCloseClick);
	}
}
