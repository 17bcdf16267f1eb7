// Stand-in for the publisher's ads/pay SDK wrapper AdvertWrapper: no ad network; rewarded videos report "not watched" unless TestVideoWatched is set; what is shown is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvertWrapper
{
    public static readonly AdvertWrapper instance = new AdvertWrapper();

    // Test switch: a rewarded video reports watched only while this is true.
    public static bool TestVideoWatched;
    // The channel's switches: payments offered, and the "leisure" build off.
    public static bool isPayAvail = true;
    public static bool isXiuXian = false;

    // What the game asked to show: "video:<tag>", "ad:<n>", "upgradeAd", "leisure".
    public static readonly List<string> Shown = new List<string>();
    public static bool Initialized;

    public void Init() { Initialized = true; }

    // Watched: onFinished(true). Not watched: onClosed when given (the video closed without reward), else onFinished(false).
    // onFailed (the video could not be shown) is never called: the closed-without-reward answer is the one given here.
    public void ShowSpilVideo(bool rewarded, string tag, Action<bool> onFinished, Action onClosed = null, Action onFailed = null)
    {
        Shown.Add("video:" + tag);
        if (TestVideoWatched)
        {
            if (onFinished != null) onFinished(true);
        }
        else if (onClosed != null)
            onClosed();
        else if (onFinished != null)
            onFinished(false);
    }

    public static void loadAd(int place) { Shown.Add("ad:" + place); }
    public static void ShowUpgradeAd() { Shown.Add("upgradeAd"); }
    public static void mLog(string message) { Debug.Log("AdvertWrapper: " + message); }
    // No pay SDK here, so no finished payments wait to be delivered.
    public static void GetSucPayIds() { }
    public static bool needGameExitPopup() { return true; }
    public static void QuitGame() { Application.Quit(); }
    public static void JumpLeisureSubject() { Shown.Add("leisure"); }

    // The index-th (0 = first) object named name under parent, depth first; null if none.
    public static GameObject FindGameObject(GameObject parent, string name, int index = 0)
    {
        foreach (var t in parent.GetComponentsInChildren<Transform>(true))
            if (t.gameObject != parent && t.name == name && index-- == 0)
                return t.gameObject;
        return null;
    }

    public static void SetGameObjectActive(GameObject parent, string name, int index, bool active)
    {
        var go = FindGameObject(parent, name, index);
        if (go != null) go.SetActive(active);
    }
}
