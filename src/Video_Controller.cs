/*
 * Keeps the promo video list and its pick weights in a lazily created singleton that survives
 * scene loads, and throttles how often a video is shown. Show forwards to the canvas player only
 * every ShowRate+1 calls. The canvas player waits for both public lists to become non-empty before
 * it picks a video.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Video_Controller : MonoBehaviour {

  static Video_Controller _instance;
  /// <summary>
  /// The first access creates a new host object, and DontDestroyOnLoad keeps that instance across
  /// scene changes.
  /// </summary>
  public static Video_Controller instance {
    get {
      if (_instance == null) {
        GameObject obj = new GameObject ("Video_Lorvizo");
        obj.AddComponent<Video_Controller>();
        _instance = obj.GetComponent<Video_Controller>();
        DontDestroyOnLoad (obj);
      }

      return _instance;
    }
  }

  public List<PercentInfo> VideosPercentList = new List<PercentInfo>();
  public List<VideoInfo> VideosInfoList = new List<VideoInfo>();
  public int ShowRate = 1;
  int _showerIterator;

  /// <summary>
  /// Returns true only when the canvas player was asked to show. The counter must reach ShowRate
  /// before a show and is then reset to 0, so with ShowRate 1 the calls return false, true, false,
  /// true.
  /// </summary>
  public bool Show (bool interstitional, Action act = null, Action actNoVideo = null) {
    if (_showerIterator >= ShowRate) {
      Video_ShowOnCanvas.instance.Show (interstitional, act, actNoVideo);
      _showerIterator = 0;
      return true;
    } else {
      _showerIterator++;
      return false;
    }
  }

  [Serializable]
  public class PercentInfo {
    public int Id;
    public int Percent;
  }

  [Serializable]
  public class VideoInfo {
    public int Id;
    public int VideoSec;
    public string DownloadLink;
    public string VideoLink;
    public string BanerLink;
    public string IcoLink;

    public string NameText;
    public string LorvizoText;
  }
}
