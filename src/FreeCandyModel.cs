/*
 * Controls the free candy panel. The constructor hands itself to the view, which wires the buttons
 * back to OnVideoClick and OnCloseClick. A video click shows a rewarded video; on success it logs
 * the view, resumes audio, grants one candy, stores the watch time, asks the view to recheck its
 * timer and runs the optional callback.
 */
using System;
using UnityEngine;

public class FreeCandyModel : IFreeCandyController
{
	private IFreeCandyView _view;

	private Action _callBack;

	private const string _dateFormat = "dd.MM HH:mm:ss";

	private float dt = -1f;

	public FreeCandyModel(IFreeCandyView view, Action callBack)
	{
		_view = view;
		if (callBack != null)
		{
			_callBack = callBack;
		}
		_view.Init(this);
	}

	public void OnVideoClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		ShowVideo();
	}

	private void Start()
	{
		AdsManagerForAdMob.instance.RequestRewardedVideo();
	}

	private void ShowVideo()
	{
		// Clicks less than 0.2 seconds after the last accepted one are ignored; dt starts at -1 so
		// the first click always passes.
		if (!(Time.realtimeSinceStartup - dt < 0.2f))
		{
			dt = Time.realtimeSinceStartup;
			Audio.PauseBackgroundMusic();
			Audio.Pause();
			AdvertWrapper.instance.ShowSpilVideo(true, "Fortune", delegate(bool sucess)
			{
				if (sucess)
				{
					Lorvizo.Analytics.AnalyticsManager.Log_Event("video", "ads_watched", "fortune", -1);
					AdsIsWatched();
					VideoClosed();
				}
			}, AdsIsWatched, null);
		}
	}

	private void VideoClosed(string location = "", int reward = 0)
	{
		Progress.game.candy++;
		// This format has no year and must match the ParseExact pattern used by FreeCandyView,
		// which rebuilds the year.
		Progress.game.lastVideoWatchedTime = DateTime.Now.ToString("dd.MM HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		_view.CheckTimer();
		if (_callBack != null)
		{
			_callBack();
		}
	}

	private void AdsIsWatched()
	{
		Audio.ResumeBackgroundMusic();
		Audio.Resume();
	}

	public void OnCloseClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_view.SetFreeCandyPanel(false);
	}

	public void OnCloseNoVideoClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		_view.SetNoVideoPanel(false);
	}

	public void SetFreeCandyPanel(bool enable)
	{
		_view.SetFreeCandyPanel(enable);
	}
}
