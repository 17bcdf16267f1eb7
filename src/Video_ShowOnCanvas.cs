/*
 * Plays one promo video on a canvas and then shows a banner with download and close buttons; the
 * video is picked by weighted random from Video_Controller's lists. Show saves the current game
 * state and the callbacks, then starts Delay. Delay waits up to about 10 seconds each for the two
 * lists and for video preparation, counts down the video's stated length, and loads the icon and
 * banner images. ClosePress and NoVideo both pass the saved state back to Game, run callbacks,
 * clear the singleton and destroy the object, waiting for playback to end if needed. OnDestroy
 * frees the textures and sprites the downloads created.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Video_ShowOnCanvas : MonoBehaviour {

  static Video_ShowOnCanvas _instance;
  /// <summary>
  /// The first access instantiates the Resources prefab and takes this component from its children.
  /// Close clears the reference, so the next access loads a fresh copy.
  /// </summary>
  public static Video_ShowOnCanvas instance {
    get {
      if (_instance == null) {
        _instance = (Instantiate (Resources.Load("Video_container_rawImage")) as GameObject).GetComponentInChildren<Video_ShowOnCanvas>();
      }
      return _instance;
    }
  }

  public GameObject ContainerObj;
  public GameObject PreloaderObj;
	public RawImage RawForVideo;
  public VideoPlayer Video;
  public AudioSource Audio;
  public Button CloseBut;
  public Button GoToBanerBut;
  public Text TimerText;
  public Image TimerFill;

  public Button SoundBut;
  public GameObject SoundIco_ON;
  public GameObject SoundIco_OFF;

  public Button VideoDownload;
  public RawImage VideoDownloadIco;
  public Animator VideoDownloadAnim;

  [Header ("Baner")]
  public GameObject BanerObj;
  public Button BanerDownloadBut;
  public RawImage BanerImg;
  public RawImage BanerIco;
  public Text BunerNameText;
  public Text BunerLorvizoText;

  bool _loadIcons;
  Texture2D _banerTexture;
  Sprite _banerSprite;
  Texture2D _icoTexture;
  Sprite _icoSprite;
  bool _interstOff;
  bool _soundOn = true;
  string _downloadLink;
  Action _rewardAction;
  Action noVideo;
  bool Interstitional;
  /// <summary>
  /// The hash is cached once so that SetBool avoids a string lookup.
  /// </summary>
  int _is_ON = Animator.StringToHash ("is_ON");
  Game.gameState gameState;

  [Header ("Color Piker")]
  public Color ColorElements;
  public List <Image> ColorPikerList;

  public void Show (bool interstitional, Action act = null, Action NoVideo = null) {
    // The state is saved here so that close or failure can hand it back to Game.OnStateChange.
    gameState = Game.currentState;
    Interstitional = interstitional;
    noVideo = NoVideo;

    for (int i=0, _iMax=ColorPikerList.Count; i<_iMax; i++) {
      ColorPikerList [i].color = ColorElements;
    }

    _rewardAction = act;
    StartCoroutine (Delay (interstitional));
  }

  IEnumerator Delay (bool interstitional) {

    // Both download buttons share DownloadPress.
    CloseBut.onClick.AddListener (ClosePress);
    GoToBanerBut.onClick.AddListener (GoToBanerPress);
    SoundBut.onClick.AddListener (SoundPress);
    BanerDownloadBut.onClick.AddListener (DownloadPress);
    VideoDownload.onClick.AddListener (DownloadPress);

    // The banner, close button and skip button start hidden and appear later in the sequence. The
    // preloader covers the waiting time.
    BanerObj.SetActive (false);
    SoundIco_ON.SetActive (true);
    SoundIco_OFF.SetActive (false);

    CloseBut.gameObject.SetActive (false);
    GoToBanerBut.gameObject.SetActive (false);

    PreloaderObj.SetActive (true);
    // Each wait uses unscaled time, so it still advances when timeScale is 0. After more than 10
    // seconds without data, the show is abandoned through NoVideo.
    yield return new WaitForSecondsRealtime (0.1f);

    float _delayTime = 0;
    while (Video_Controller.instance.VideosInfoList.Count == 0) {
			_delayTime += Time.unscaledDeltaTime;

			if (_delayTime > 10) {
        NoVideo ();
				yield break;
			}
      yield return null;
    }

    _delayTime = 0;
    while (Video_Controller.instance.VideosPercentList.Count == 0) {
			_delayTime += Time.unscaledDeltaTime;

			if (_delayTime > 10) {
        NoVideo ();
				yield break;
			}
      yield return null;
    }

    // This is a weighted pick, and Random.Range's upper bound is exclusive. For example, with
    // weights 50, 30 and 20 the sum is 100 and the roll is 0–99. A roll of 65 misses [0,50), falls
    // in [50,80), and picks the second Id. If all weights are 0, the roll is 0, no bucket matches,
    // and _videoID stays 0.
    int _videoNum = 0;
		int _videoID = 0;
		int _totalPercent = 0;
		int _maxPercent = 0;
		int _percentIterator = Video_Controller.instance.VideosPercentList.Count;
		for (int i = 0; i < _percentIterator; i++) {
			_maxPercent += Video_Controller.instance.VideosPercentList [i].Percent;
		}
		_totalPercent = UnityEngine.Random.Range (0, _maxPercent);
		_maxPercent = 0;
		for (int i = 0; i < _percentIterator; i++) {
			if (_totalPercent >= _maxPercent && _totalPercent < _maxPercent + Video_Controller.instance.VideosPercentList [i].Percent) {
				_videoID = Video_Controller.instance.VideosPercentList [i].Id;
				break;
			} else {
				_maxPercent += Video_Controller.instance.VideosPercentList [i].Percent;
			}
		}

		// This maps the chosen Id to a list index. If no entry has that Id, _videoNum stays 0 and
		// the first video is used.
		_percentIterator = Video_Controller.instance.VideosInfoList.Count;
		for (int i = 0; i < _percentIterator; i++) {
			if (_videoID == Video_Controller.instance.VideosInfoList [i].Id) {
				_videoNum = i;
				break;
			}
		}

    Video.url = Video_Controller.instance.VideosInfoList [_videoNum].VideoLink;
    int _videoSec = Video_Controller.instance.VideosInfoList [_videoNum].VideoSec;
    _downloadLink = Video_Controller.instance.VideosInfoList [_videoNum].DownloadLink;

    // Prepare runs asynchronously and has the same 10-second unscaled timeout as the list waits.
    Video.Prepare ();
    _delayTime = 0;
    while (!Video.isPrepared) {
			_delayTime += Time.unscaledDeltaTime;
			if (_delayTime > 10) {
        NoVideo ();
				yield break;
			}

      yield return null;
    }

    yield return new WaitForSecondsRealtime (0.1f);
    if (!Interstitional) {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "rewarded", "start", -1);
    } else {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "interstitial", "start", -1);
    }

    // The texture is assigned only after preparation, once the player has produced it.
    RawForVideo.texture = Video.texture;
    Video.Play ();
    Audio.Play ();

    // The video plays while the icon downloads. The preloader is hidden and the countdown starts
    // only after the download finishes.
    yield return StartCoroutine (DownloadIcoImg(_videoNum));

    PreloaderObj.SetActive (false);
    int _seconds = _videoSec;
    float _SoundPercent = 0;
    // Counts whole seconds from VideoSec down to 0 and updates the label and fill on each step.
    // With VideoSec 15, the display shows 15 with fill 1.0, then 14 with fill about 0.93, and so
    // on down to 0 with fill 0.
    while (_seconds >= 0) {

      TimerText.text = _seconds.ToString ();
      TimerFill.fillAmount = (float)_seconds/(float)_videoSec;

      _seconds -= 1;

      _SoundPercent = 0;
      // Each step waits about one real second. When GoToBanerPress sets _interstOff, both loops
      // end at once without yielding, and control jumps to the banner.
      while (_SoundPercent < 1) {

        if (!_interstOff) {
          _SoundPercent += Time.unscaledDeltaTime;
          yield return null;
        } else {
					_seconds = -1;
					_SoundPercent = 1f;
				}
      }
      // _seconds was already decremented, so this fires once five seconds have passed. With
      // VideoSec 15, that happens when _seconds reaches 10. The skip button appears only for
      // interstitials.
      if ((_videoSec - _seconds) == 5) {
        VideoDownloadAnim.SetBool (_is_ON, true);

				if (interstitional) {
					GoToBanerBut.gameObject.SetActive (true);
				}
      }
    }
    // The audio is muted, not stopped, and the video may keep playing, which is why closing checks
    // Video.isPlaying.
    Audio.volume = 0;

    yield return null;

    Debug.Log ("Video STOP dowm");

    // The banner image loads only after the countdown. The texts and close button are shown after
    // that load, whether or not it succeeded.
    yield return StartCoroutine (DownloadBanerImg(_videoNum));

    Debug.Log ("img update");

    BunerNameText.text = Video_Controller.instance.VideosInfoList[_videoNum].NameText;
    BunerLorvizoText.text = Video_Controller.instance.VideosInfoList[_videoNum].LorvizoText;
    BanerObj.SetActive (true);
    CloseBut.gameObject.SetActive (true);
  }

  /// <summary>
  /// On success, copies the downloaded image into a new texture and sprite, shows it on both icon
  /// images, and keeps both so OnDestroy can free them. On error, it only logs and leaves the icons
  /// unchanged.
  /// </summary>
  IEnumerator DownloadIcoImg (int index) {
    yield return new WaitForSecondsRealtime (0.01f);

    WWW www = new WWW (Video_Controller.instance.VideosInfoList[index].IcoLink);
    yield return www;

    if (www.error==null) {
      Debug.Log ("img2 load");

      Texture2D tempTexture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
      www.LoadImageIntoTexture( tempTexture );
      Rect rect = new Rect (0, 0, tempTexture.width, tempTexture.height);
      var sprite2 = Sprite.Create(tempTexture, rect, new Vector2(0.5f,0.5f));

      BanerIco.texture = sprite2.texture;
      VideoDownloadIco.texture = sprite2.texture;
      _icoSprite = sprite2;
      _icoTexture = tempTexture;

      sprite2 = null;
      tempTexture = null;

    } else {
      Debug.Log ("img2 error " + www.error);
    }

    // The request is disposed whether it succeeded or failed.
    www.Dispose();
    www = null;
  }

  /// <summary>
  /// Works the same way as DownloadIcoImg but fills the banner image, and it sets _loadIcons after
  /// the attempt in either outcome.
  /// </summary>
  IEnumerator DownloadBanerImg (int index) {
    yield return null;
    yield return null;

    WWW www = new WWW (Video_Controller.instance.VideosInfoList[index].BanerLink);
    yield return www;

    if (www.error==null) {
      Debug.Log ("img1 load");

      Texture2D tempTexture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
      www.LoadImageIntoTexture( tempTexture );
      Rect rect = new Rect (0, 0, tempTexture.width, tempTexture.height);
      var sprite2 = Sprite.Create(tempTexture, rect, new Vector2(0.5f,0.5f));

      BanerImg.texture = sprite2.texture;
      _banerSprite = sprite2;
      _banerTexture = tempTexture;

      sprite2 = null;
      tempTexture = null;

    } else {
      Debug.Log ("img1 error " + www.error);
    }

    www.Dispose();
    www = null;

    _loadIcons = true;
  }

  void GoToBanerPress () {
    _interstOff = true;
  }

  /// <summary>
  /// Toggles the volume between 0 and 1. Both icons are hidden first, so exactly one matching icon
  /// ends up active.
  /// </summary>
  void SoundPress () {
    SoundIco_ON.SetActive (false);
    SoundIco_OFF.SetActive (false);
    if (_soundOn) {
      Audio.volume = 0;
      _soundOn = false;
      SoundIco_OFF.SetActive (true);
    } else {
      Audio.volume = 1;
      _soundOn = true;
      SoundIco_ON.SetActive (true);
    }
  }

  /// <summary>
  /// Logs which kind of promo this is, then opens the selected video's DownloadLink.
  /// </summary>
  void DownloadPress () {
    if (!Interstitional) {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "rewarded", "download", -1);
    } else {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "interstitial", "download", -1);
    }
    Application.OpenURL (_downloadLink);
  }

  void Update () {

    // Escape closes the view only once the banner is visible, which is after the countdown and the
    // banner load.
    if (Input.GetKeyDown (KeyCode.Escape)) {
      if (BanerObj.activeSelf) {
        ClosePress ();
        return;
      }
    }
  }

  /// <summary>
  /// Runs the reward callback at most once and logs the finish. It then clears the singleton and
  /// hides the container immediately, but destroys the object only after playback stops.
  /// </summary>
  void ClosePress () {
    Game.OnStateChange (gameState);
    if (_rewardAction != null) {
      _rewardAction ();
      _rewardAction = null;
    }
    if (!Interstitional) {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "rewarded", "finish", -1);
    } else {
      Lorvizo.Analytics.AnalyticsManager.Log_Event ("cross_promotion", "interstitial", "finish", -1);
    }

    _instance = null;
    ContainerObj.SetActive (false);

    if (Video.isPlaying) {
      StartCoroutine (DelayToEndVideo());
    } else {
      Destroy (gameObject);
    }
  }

  /// <summary>
  /// Destroys the textures and sprites created at runtime by the downloads.
  /// </summary>
  void OnDestroy () {
    if (_banerSprite != null) {
      Destroy (_banerSprite);
    }
    if (_banerTexture != null) {
      Destroy (_banerTexture);
    }
    if (_icoSprite != null) {
      Destroy (_icoSprite);
    }
    if (_icoTexture != null) {
      Destroy (_icoTexture);
    }
  }

  /// <summary>
  /// Polls until playback stops, then destroys the host object.
  /// </summary>
  IEnumerator DelayToEndVideo () {
    while (Video.isPlaying) {
      yield return new WaitForSeconds(0.01f);
    }
    Destroy (gameObject);
  }

  /// <summary>
  /// This is the failure path for Delay's timeouts. It runs the no-video callback, and for
  /// interstitials it also runs the reward callback; rewarded shows get no reward here. The cleanup
  /// matches ClosePress.
  /// </summary>
  void NoVideo () {
    Game.OnStateChange (gameState);
    if (noVideo != null) {
      noVideo ();
      noVideo = null;
    }
    if (Interstitional && _rewardAction != null) {
      _rewardAction ();
      _rewardAction = null;
    }
    _instance = null;
    ContainerObj.SetActive (false);

    if (Video.isPlaying) {
      StartCoroutine (DelayToEndVideo());
    } else {
      Destroy (gameObject);
    }
  }
}
