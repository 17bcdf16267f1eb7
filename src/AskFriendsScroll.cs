/*
 * Shows the player's friends (leaderboard users who are not the player) as a scrolling list of
 * selectable rows and sends a gift request to the checked ones. Row state lives in allUsers, which
 * pairs each spawned row with its FBUser and a checked flag; OnEnable builds the list and
 * OnDisable tears it down and unsubscribes from FBLeaderboard events. When the leaderboard reports
 * a completed request, the matching rows are locked and marked as done. The scroll handle is shown
 * while dragging and faded out after each drag ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AskFriendsScroll : MonoBehaviour, IEndDragHandler, IDragHandler
{
    public GameObject content;
    public GameObject friendPrefab;
    public Image scrollHandle;

    [SerializeField]
    private Button _btnChekAll;
    [SerializeField]
    private Button _btnSend;

    private DialogWindowModel              _dialogWindowModel;
    private float                          _prefabPosX = 25;
    /// <summary>
    /// One entry per spawned row, in display order; rebuilt from scratch by UpdateScroll and
    /// emptied by ClearUsers.
    /// </summary>
    private List<UserGOCheck>              allUsers = new List<UserGOCheck>();
    /// <summary>
    /// The fade coroutine currently running, or null when none is running; OnEndDrag uses it to
    /// stop an earlier fade before starting a new one.
    /// </summary>
    private IEnumerator                    _hideScroll;

    private class UserGOCheck
    {
        public GameObject gameObject;
        public FBUser user;
        public bool isChecked;
    }

    private void Awake()
    {
        _btnChekAll.onClick.AddListener(ClickCheckAll);
        _btnSend.onClick.AddListener(ClickSend);
        // With no network the connection dialog opens in its not-connected state; otherwise Send
        // starts disabled until a row is checked.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowConnectionWindow(false);
        }
        else
        {
            _btnSend.interactable = false;
        }
    }

    private void Update()
    {
        // Recomputed every frame, so Send is clickable exactly while at least one row is checked.
        _btnSend.interactable = allUsers.Find(u => u.isChecked) != null;
    }

    public void ShowConnectionWindow(bool isConnected)
    {
        StartCoroutine(InitDialogWindow(DialogWindowModel.DialogType.Connection, isConnected));
    }

    /// <summary>
    /// Loads the dialog scene additively only once and caches the model. The yield waits one frame
    /// because an additively loaded scene's objects are not available until the next frame, and
    /// FindObjectOfType would fail before then.
    /// </summary>
    private IEnumerator InitDialogWindow(DialogWindowModel.DialogType type, bool isConnected)
    {
        if (_dialogWindowModel == null)
        {
            Application.LoadLevelAdditive("DialogCanvas");
            yield return null;
            GameObject go = FindObjectOfType<DialogWindowView>().gameObject;
            IDialogWindowView view = go.GetComponent(typeof(IDialogWindowView)) as IDialogWindowView;
            _dialogWindowModel = new DialogWindowModel(view);
        }
        _dialogWindowModel.SetPanel(type, true);
        _dialogWindowModel.SetConnectPanel(isConnected);
    }

    private void OnEnable()
    {
        // Subscriptions here are paired with the removals in OnDisable, so a disabled list
        // receives no leaderboard callbacks.
        FBLeaderboard.OnRequestComplete += OnRequestComplete;
        FBLeaderboard.OnScoresLoaded += OnScoresLoaded;
        UpdateScroll(GetUsersToAsk());
    }

    private void OnDisable()
    {
        FBLeaderboard.OnRequestComplete -= OnRequestComplete;
        FBLeaderboard.OnScoresLoaded -= OnScoresLoaded;
        ClearUsers();
    }

    private void OnLogin(bool isLogged)
    {
        if (isLogged)
        {
            ShowConnectionWindow(true);
            FBLeaderboard.LoadAppRequests();
        }
    }

    private void OnScoresLoaded(List<FBUser> users)
    {
        UpdateScroll(GetUsersToAsk());
    }

    private void OnImageUpdated(FBUser user)
    {

    }

    /// <summary>
    /// If any row is unchecked, only those rows are toggled, which checks everything; if all are
    /// already checked, every row is toggled off. Example: with 3 rows and 1 checked, the 2
    /// unchecked rows flip and all 3 end up checked; a second press clears all 3.
    /// </summary>
    private void ClickCheckAll()
    {
        List<UserGOCheck> users = allUsers.FindAll(r => r.isChecked == false);
        if (users.Count > 0)
        {
            users.ForEach(r => OnMessageClick(r.gameObject));
        }
        else
        {
            allUsers.ForEach(r => OnMessageClick(r.gameObject));
        }
    }

    /// <summary>
    /// Collects the user IDs of the checked rows and sends a single request to all of them; nothing
    /// is sent when no row is checked.
    /// </summary>
    private void ClickSend()
    {
        List<string> ids = new List<string>();
        allUsers.ForEach(u =>
                         {
                             if (u.isChecked)
                             {
                                 ids.Add(u.user.userID);
                             }
                         });
        if (ids.Count < 1)
            return;
        FBLeaderboard.AskGift(FBMail.TitleAsk, FBMail.MessageAsk, "FACEBOOK_GIFT_OBJECT_ID", string.Empty, ids.ToArray());
    }

    /// <summary>
    /// For each ID the request went to, the row's button is disabled and its toggle is swapped for
    /// the "Check" mark, so the row cannot be selected again. The ask panel is closed only if a
    /// dialog view is present in the scene.
    /// </summary>
    private void OnRequestComplete(List<string> ids)
    {
        if (ids == null)
            return;
        allUsers.ForEach(u =>
                         {
                             if (ids.Contains(u.user.userID))
                             {
                                 u.gameObject.GetComponent<Button>().enabled = false;
                                 u.gameObject.transform.Find("Check").gameObject.SetActive(true);
                                 u.gameObject.transform.Find("Toggle").gameObject.SetActive(false);
                             }
                         });
        DialogWindowView dialogWindowView = FindObjectOfType<DialogWindowView>();
        if (dialogWindowView != null)
        {
            dialogWindowView.SetPanel(DialogWindowModel.DialogType.AskFoeFuel, false);
        }
    }

    /// <summary>
    /// Filters FBLeaderboard.users down to entries whose userIsPlayer is false, keeping their
    /// order.
    /// </summary>
    private List<FBUser> GetUsersToAsk()
    {
        List<FBUser> users = new List<FBUser>();
        FBLeaderboard.users.ForEach(u =>
                                    {
                                        if (u.userIsPlayer == false)
                                        {
                                            users.Add(u);
                                        }
                                    });
        return users;
    }

    /// <summary>
    /// Unsubscribes each user's image event before destroying its row, so destroyed rows leave no
    /// handlers on the FBUser objects, which outlive the list.
    /// </summary>
    private void ClearUsers()
    {
        allUsers.ForEach(u =>
                         {
                             u.user.OnImageUpdated -= OnImageUpdated;
                             Destroy(u.gameObject);
                         });
        allUsers.Clear();
    }

    /// <summary>
    /// Rows are stacked downward from the top of content, each one prefab height plus a 5 unit gap
    /// below the previous. Example: with a height of 80 the step is 85, so row 2 sits at y = -170
    /// and three rows make content 255 tall. An empty list leaves prefabSizeY at 0, so content
    /// height becomes 0.
    /// </summary>
    private void UpdateScroll(List<FBUser> list)
    {
        ClearUsers();
        float prefabSizeY = 0;

        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = Instantiate(friendPrefab) as GameObject;
            go.transform.SetParent(content.transform);

            // The lambda captures this iteration's go, so each button toggles its own row.
            go.GetComponent<Button>().onClick.AddListener(() => OnMessageClick(go));

            go.transform.localScale = new Vector3(1f, 1f, 1f);
            RectTransform rt = go.GetComponent<RectTransform>();
            prefabSizeY = rt.sizeDelta.y + 5;
            rt.localPosition = new Vector2(_prefabPosX, -prefabSizeY * i);
            go.transform.Find("mask").Find("Avatar").GetComponent<RawImage>().texture = list[i].image;
            go.transform.Find("Name").GetComponent<Text>().text = list[i].username;
            list[i].OnImageUpdated += OnImageUpdated;

            allUsers.Add(
                new UserGOCheck
                {
                    user = list[i],
                    gameObject = go,
                    isChecked = false
                });
        }

        RectTransform rtContent = content.GetComponent<RectTransform>();
        rtContent.sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
                                          prefabSizeY * list.Count);
    }

    /// <summary>
    /// Looks up the record by its row object, flips the row's Toggle, and copies the new state into
    /// isChecked so Update and ClickSend see it. Rows with no Toggle are left unchanged.
    /// </summary>
    private void OnMessageClick(GameObject go)
    {
        UserGOCheck user = allUsers.Find(r => go == r.gameObject);
        if (user != null)
        {
            Toggle toggle = user.gameObject.GetComponentInChildren<Toggle>();
            if (toggle == null)
                return;
            toggle.isOn = !toggle.isOn;
            user.isChecked = toggle.isOn;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_hideScroll != null)
        {
            StopCoroutine(_hideScroll);
            _hideScroll = null;
        }
        _hideScroll = HideScrollHandle();
        StartCoroutine(_hideScroll);
    }

    /// <summary>
    /// Waits one unscaled second, then lowers alpha by 0.05 each frame until it reaches 0, which
    /// takes about 20 frames from fully opaque.
    /// </summary>
    private IEnumerator HideScrollHandle()
    {
        Color col = scrollHandle.color;
        yield return Utilities.WaitForRealSeconds(1);
        while (scrollHandle.color.a > 0)
        {
            col.a -= 0.05f;
            scrollHandle.color = col;
            yield return null;
        }
        _hideScroll = null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!scrollHandle.enabled)
        {
            scrollHandle.enabled = true;
        }
        // Resets the handle to opaque white, undoing any partial fade from the last drag.
        scrollHandle.color = new Color(1,1,1,1);
    }
}
