/*
 * Drives the garage settings panel. The view's Init receives this object and wires each button to
 * one of its On...Click handlers. Each handler plays a sound, changes the settings, the audio
 * flags or the saved progress, and tells the view what to show. Two flags record whether the
 * credits or the settings content is showing, so that a close from credits first returns to
 * settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarageSettingsModel
{
    private GarageSettingsView _view;
    private Progress.Settings _settings;
    private System.Action<Progress.Settings> _callBack;

    private bool _isCreditsOpened;
    private bool _isControlsOpened;
    private bool _isSettingsOpened;

    public GarageSettingsModel(GarageSettingsView view, Progress.Settings settings,
        System.Action<Progress.Settings> callBack)
    {
        _view = view;
        _settings = settings;
        _callBack = callBack;
        // Audio is set from the stored settings before _view.Init wires the buttons, so the first
        // toggle starts from matching values.
        Audio.musicEnabled = _settings.isMusic;
        Audio.soundEnabled = _settings.isSound;

        _view.Init(this);
    }

    public void OpenSettings()
    {
        {
            Audio.PlayAction(Audio.Action.OnClick);
            _isSettingsOpened = true;
            _view.SetSettingsPanel(true);
            _view.SetFacebookBtn(Lorvizo.Social.FBLeaderboard.IsUserLoggedIn);
            _view.SetMusicBtn(_settings.isMusic);
            _view.SetSoundBtn(_settings.isSound);
        }
    }

    public void OnSettingsClick()
    {
        OpenSettings();
    }

    public void OnMusicClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        // The flag and Audio.musicEnabled are each inverted, not copied, so they stay equal only
        // because the constructor made them equal.
        _settings.isMusic = !_settings.isMusic;
        Audio.musicEnabled = !Audio.musicEnabled;
        _view.SetMusicBtn(_settings.isMusic);
    }

    public void OnSoundClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _settings.isSound = !_settings.isSound;
        Audio.soundEnabled = !Audio.soundEnabled;
        _view.SetSoundBtn(_settings.isSound);
    }

    public void OnCreditsClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
		_isSettingsOpened = false;
		_isCreditsOpened = true;
        _view.SetSettingsContent(false);
        _view.SetCredits(true);
    }

    public void OnResetClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.ShowResetConfirmBtns();
    }

    public void OnResetYesClick()
    {
        // The confirmed reset clears all PlayerPrefs and then resets progress, tutorial, energy
        // and interface state. If the user is logged in, it zeroes the current user's score when a
        // user object exists and then logs out.
        MapView.current = 0;
        MapView.prog = -1;
        Audio.PlayAction(Audio.Action.OnClick);
        Audio.PlayAction(Audio.Action.OnResetProgress);

        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        ProgressBase<Progress>.GetInstance().Reset();
        TutorialLogic.Reset();
        GameEnergy.Reset();
        InterfaceControllersView.OnReset();

        if (Lorvizo.Social.FBLeaderboard.IsUserLoggedIn) {
            if (Lorvizo.Social.FBLeaderboard.CurrentUser != null) {
                Lorvizo.Social.FBLeaderboard.CurrentUser.SetScore(0);
            }
            Lorvizo.Social.FBLeaderboard.LogOut();
            OnUserLoggedOut();
        }

        // Passing true leaves the reset button showing as cleared and disabled, and later
        // SetSettingsContent calls no longer bring the plain button back.
        _view.SetResetBtn(true);
    }

    public void OnResetNoClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _view.SetResetBtn(false);
    }

    public void OnRestoreClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        Lorvizo.InAppPurchases.InAppManager.instance.RestorePurchases((List<string> ids) => OnRestoreCompleted(ids));
    }

    /// <summary>
    /// Each restored id is compared with every known SKU. The four vehicle purchases set slots 0 to
    /// 3 of premium.boughtItems, and unlimited fuel makes energy infinite. Any non-empty list, even
    /// one of unknown ids, sets atLeastOnePurchase and shows the success window. An empty list
    /// shows the failed window.
    /// </summary>
    private void OnRestoreCompleted(List<string> ids) {
        var premium = Progress.premium;
        var energy = Progress.gameEnergy;

        foreach (var id in ids) {
            if (id.Equals(Lorvizo.InAppPurchases.InAppSettings.instance.GetSKU(Lorvizo.InAppPurchases.Purchase.Buggy))) {
                premium.boughtItems[0] = true;
            }
            if (id.Equals(Lorvizo.InAppPurchases.InAppSettings.instance.GetSKU(Lorvizo.InAppPurchases.Purchase.Bike))) {
                premium.boughtItems[1] = true;
            }
            if (id.Equals(Lorvizo.InAppPurchases.InAppSettings.instance.GetSKU(Lorvizo.InAppPurchases.Purchase.DarkFury))) {
                premium.boughtItems[2] = true;
            }
            if (id.Equals(Lorvizo.InAppPurchases.InAppSettings.instance.GetSKU(Lorvizo.InAppPurchases.Purchase.Velociraptor))) {
                premium.boughtItems[3] = true;
            }
            if (id.Equals(Lorvizo.InAppPurchases.InAppSettings.instance.GetSKU(Lorvizo.InAppPurchases.Purchase.UnlimitedFuel))) {
                energy.isInfinite = true;
            }
        }

        if (ids.Count > 0) {
            Progress.game.atLeastOnePurchase = true;
        }
        _view.SetRestoreWindow(ids.Count > 0);
    }

    public void OnFacebookClick()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        // If the user is logged in, this logs out and relabels the button at once. Otherwise it
        // only starts the login, and the label is not changed here.
        if (Lorvizo.Social.FBLeaderboard.IsUserLoggedIn) {
            Lorvizo.Social.FBLeaderboard.LogOut();
            OnUserLoggedOut();
        } else {
            Lorvizo.Social.FBLeaderboard.LogIn();
        }
    }

    private void OnUserLoggedIn(bool b)
    {
        Lorvizo.Social.FBLeaderboard.OnUserLoggedIn -= OnUserLoggedIn;
        _view.SetFacebookBtn(b);
    }

    private void OnUserLoggedOut()
    {
        _view.SetFacebookBtn(false);
    }

    public void OnCloseClick()
    {
        Audio.PlayAction(Audio.Action.OnClickExit);
        // For example, open settings, then credits, then press close. The first close swaps the
        // flags back and shows the settings content again. The second close hides the panel and
        // passes the settings to the callback, if one was given.
        if (_isCreditsOpened) {
            _isCreditsOpened = false;
			_isSettingsOpened = true;
            _view.SetCredits(false);
            _view.SetSettingsContent(true);
        } else {
            _view.SetSettingsPanel(false);
            if (_callBack != null)
            {
                _callBack(_settings);
            }
        }
    }

	public void OnPlayClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		if (Progress.game.isComicsShowed) {
			Game.LoadLevel(Game.Scene.Garage);
		} else {
			Game.LoadLevel(Game.Scene.Comics);
		}
	}

	public void OnMenuFacebookClick()
	{
		Lorvizo.Social.FBLeaderboard.LogIn();
	}
	
	public void OnAchClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		Application.LoadLevelAdditive("Achievements");
	}

	public void OnScoreClick()
	{
		Audio.PlayAction(Audio.Action.OnClick);
		// With no network, the connection dialog opens with false in place of the leaderboard UI.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameCenterWrapper.LeaderboardUIShow();
		}
		else
		{
			_view.ShowConnectionWindow(false);
		}
	}

    public void CheckFBConnect(bool isConnected) {
    }
}
