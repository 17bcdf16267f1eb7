/*
 * Shows a leaderboard panel in Unity: user rows inside a scroll content object, driven by static
 * events on FBLeaderboard. Enabling the panel subscribes to the login, score and request-complete
 * events and attaches button listeners. A login fills the rows with the current user, or with an
 * offline list built from Inspector entries; loaded scores rebuild the rows. A gift request sets
 * requestInProgress, which blocks further sends until OnRequestComplete clears it and marks the
 * recipients. Dragging shows the scroll handle, and ending a drag starts a coroutine that fades it
 * out.
 */
using Lorvizo.Social;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FBScrollPanel : MonoBehaviour, IEndDragHandler, IDragHandler
{
    public GameObject content;
    public GameObject playerPrefab;
    public Image scrollHandle;
    public Text _panelText;
    public GameObject _rightScrollbar;
    public Button btnLogin;
    public Button btnInvite;
    public Button btnLoginTutorial;
    /// <summary>
    /// Set true by either send path before SendGift and cleared only in OnRequestComplete; while it
    /// is true, clicks on invite or send buttons return early.
    /// </summary>
    private bool requestInProgress;
    /// <summary>
    /// Holds the running fade coroutine so that a new drag end can stop it before starting another.
    /// </summary>
    private IEnumerator _hideScroll;

    public List<OfflineFBUser> offlineUsers = new List<OfflineFBUser>();

    /// <summary>
    /// Pairs each displayed user with its row object; UpdateImage and OnRequestComplete find rows
    /// here by userID, and ClearUsers destroys them.
    /// </summary>
    private List<KeyValuePair<FBUser, GameObject>> scrollUsers = new List<KeyValuePair<FBUser, GameObject>>();
    /// <summary>
    /// IDs confirmed by OnRequestComplete while this panel exists; the invite-all button skips
    /// them.
    /// </summary>
    private List<string> sendedToIDs = new List<string>();

    void OnEnable()
    {
        _panelText.gameObject.SetActive(false);
        FBLeaderboard.OnUserLoggedIn += OnUserLoggenIn;
        FBLeaderboard.OnScoresLoaded += OnScoresLoaded;
        FBLeaderboard.OnRequestComplete += OnRequestComplete;
        if (btnLogin != null)
        {
            btnLogin.onClick.AddListener(() =>
            {
                Audio.PlayAction(Audio.Action.OnClick);
                FBLeaderboard.LogIn();
            });
        }
        if (btnInvite != null)
        {
            btnInvite.onClick.AddListener(() =>
            {
                if (requestInProgress)
                {
                    return;
                }
                Audio.PlayAction(Audio.Action.OnClick);
                List<string> ids = new List<string>();
                foreach(FBUser user in FBLeaderboard.users)
                {
                    // The invite-all button collects every non-player user in FBLeaderboard.users
                    // that is not yet sent to and that FBMail allows.
                    if(!user.userIsPlayer && !sendedToIDs.Contains(user.userID) && FBMail.CanSendToUser(user.userID))
                    {
                        ids.Add(user.userID);
                    }
                }
                requestInProgress = true;
                FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_GIFT_OBJECT_ID", string.Empty, ids.ToArray());
            });
        }
        if (btnLoginTutorial != null)
        {
            // Reuses the login button's listeners by invoking its onClick, so nothing happens when
            // btnLogin is unset.
            btnLoginTutorial.onClick.AddListener(() =>
            {
                if(btnLogin != null)
                {
                    btnLogin.onClick.Invoke();
                }
            });
        }
    }
    void OnDisable()
    {
        // OnEnable adds fresh lambdas each time, so removing all listeners here keeps them from
        // stacking when the panel is re-enabled.
        if(btnLogin != null)
            btnLogin.onClick.RemoveAllListeners();
        if(btnInvite != null)
            btnInvite.onClick.RemoveAllListeners();
        if(btnLoginTutorial != null)
            btnLoginTutorial.onClick.RemoveAllListeners();
        FBLeaderboard.OnScoresLoaded -= OnScoresLoaded;
        FBLeaderboard.OnRequestComplete -= OnRequestComplete;
    }
    void OnUserLoggenIn(bool isSuccess)
    {
        // Unsubscribes itself on the first call, so this handler runs once per subscription.
        FBLeaderboard.OnUserLoggedIn -= OnUserLoggenIn;
        if (FBLeaderboard.CurrentUser != null)
        {
            List<FBUser> users = new List<FBUser>();
            users.Add(FBLeaderboard.CurrentUser);
            UpdateScroll(users);
        }
        else
        {
            UpdateScroll(CreateOfflineUsers());
        }
        // The login button is shown only while no user is logged in; otherwise invite is shown.
        SetFbButton(!FBLeaderboard.IsUserLoggedIn);
    }

    void OnScoresLoaded(List<FBUser> list)
    {
        foreach (FBUser user in list)
        {
            user.OnImageUpdated += UpdateImage;
        }
        UpdateScroll(list);
        SetFbButton(!FBLeaderboard.IsUserLoggedIn);
    }
    void UpdateImage(FBUser user)
    {
        // Only the first row with a matching userID is updated; the user is then unsubscribed so
        // later image events no longer reach this panel.
        foreach (KeyValuePair<FBUser, GameObject> item in scrollUsers)
        {
            if (item.Key.userID == user.userID)
            {
                user.OnImageUpdated -= UpdateImage;
                item.Value.transform.Find("mask").Find("Avatar").GetComponent<RawImage>().texture = user.image;
                break;
            }
        }
    }

    void UpdateScroll(List<FBUser> list)
    {
        ClearUsers();

        // Sorts the caller's list in place using FBUser's own ordering, so the rank text 1, 2, 3…
        // follows that order.
        list.Sort();
        float value = 0;
        // Decremented after each row is added; the loop breaks once it drops below zero, which is
        // after 31 rows (i = 0 to 30).
        int count = 30;
        for (int i = 0; i < list.Count; i++)
        {
            GameObject playerItem = Instantiate(playerPrefab);
            playerItem.transform.SetParent(content.transform);
            playerItem.transform.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
            playerItem.transform.Find("Name").GetComponent<Text>().text = list[i].username;
            playerItem.transform.Find("Distance").GetComponent<Text>().text = list[i].score.ToString();
            playerItem.transform.Find("mask").Find("Avatar").GetComponent<RawImage>().texture = list[i].image;
            list[i].OnImageUpdated += UpdateImage;
            playerItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            RectTransform rect = playerItem.GetComponent<RectTransform>();
            // The row step is the prefab height plus 50; with a height of 100, row i = 2 sits at y
            // = -300.
            value = rect.sizeDelta.y + 50;
            rect.localPosition = new Vector2(0, -value * i);

            Button sendBtn = playerItem.transform.Find("send_btn").GetComponent<Button>();
            if (list[i].userIsPlayer || string.IsNullOrEmpty(list[i].userID))
            {
                sendBtn.gameObject.SetActive(false);
            }
            else
            {
                // Copies the ID into a local so that each click handler captures this row's user
                // rather than reading list[i] later.
                string userID = string.Copy(list[i].userID);
                SetSendBtn(playerItem, FBMail.CanSendToUser(userID));
                sendBtn.onClick.AddListener(() =>
                {
                    if (requestInProgress)
                    {
                        return;
                    }
                    requestInProgress = true;
                    FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_GIFT_OBJECT_ID", string.Empty, new string[] { userID });
                });
            }
            scrollUsers.Add(new KeyValuePair<FBUser, GameObject>(list[i], playerItem));
            if (--count < 0)
                break;
        }
        RectTransform contentRect = content.GetComponent<RectTransform>();
        // The content width matches this panel; the height is step × list.Count, and value stays 0
        // for an empty list, so the content collapses.
        contentRect.sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, value * list.Count);
    }
    void OnRequestComplete(List<string> ids)
    {
        // Cleared before the null check, so a null result still unblocks the send buttons.
        requestInProgress = false;
        if(ids == null)
        {
            return;
        }
        Audio.PlayAction(Audio.Action.OnMessageSent);
        scrollUsers.ForEach(sc =>
        {
            // Each listed row gets its send button swapped for the sent marker, and its ID is
            // recorded locally and with FBMail.
            if (ids.Contains(sc.Key.userID))
            {
                SetSendBtn(sc.Value, false);
                sendedToIDs.Add(sc.Key.userID);
                FBMail.SendedTo(sc.Key.userID);
            }
        });
    }

    void ClearUsers()
    {
        // Destroys rows from the front until the list is empty.
        while (scrollUsers.Count > 0)
        {
            Destroy(scrollUsers[0].Value);
            scrollUsers.RemoveAt(0);
        }
    }

    List<FBUser> CreateOfflineUsers()
    {
        List<FBUser> users = new List<FBUser>();
        // The player's entry uses the configured default name and the maximum distance reached as
        // its score.
        FBUser playerUser = new FBUser() { username = FBLeaderboardSettings.Instance.DefaultPlayerName, userIsPlayer = true, score = Progress.statistics.distanceMaxReached };
        users.Add(playerUser);
        foreach (var offline in offlineUsers)
        {
            FBUser user = new FBUser() { username = offline.name, userIsPlayer = false, score = offline.score, image = offline.texture };
            users.Add(user);
        }
        users.Sort();
        return users;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_hideScroll != null)
        {
            StopCoroutine(_hideScroll);
            _hideScroll = null;
        }
        // Restarts the fade so the handle stays visible for a full second after the latest drag.
        _hideScroll = HideScrollHandle();
        StartCoroutine(_hideScroll);
    }
    IEnumerator HideScrollHandle()
    {
        // After one second via WaitForRealSeconds, alpha drops by 0.05 each frame; from 1 that
        // takes 20 frames.
        Color color = scrollHandle.color;
        yield return Utilities.WaitForRealSeconds(1.0f);
        while (scrollHandle.color.a > 0)
        {
            color.a -= 0.05f;
            scrollHandle.color = color;
            yield return null;
        }
        _hideScroll = null;
        yield break;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Each drag frame makes the handle fully opaque white, overriding any fade in progress.
        scrollHandle.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// send_btn and send_enable are kept mutually exclusive: one is active while the other is
    /// hidden.
    /// </summary>
    public void SetSendBtn(GameObject go, bool enable)
    {
        go.transform.Find("send_btn").gameObject.SetActive(enable);
        go.transform.Find("send_enable").gameObject.SetActive(!enable);
    }

    /// <summary>
    /// true shows login and hides invite; false does the reverse.
    /// </summary>
    void SetFbButton(bool isFb)
    {
        btnLogin.gameObject.SetActive(isFb);
        btnInvite.gameObject.SetActive(!isFb);
    }

    /// <summary>
    /// Serializable so offlineUsers entries can be edited in the Inspector.
    /// </summary>
    [System.Serializable]
    public class OfflineFBUser
    {
        public string name;
        public int score;
        public Texture2D texture;
    }
}
