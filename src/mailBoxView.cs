/*
 * Runs the fuel mailbox popup: a list of friends to ask for fuel, a list of incoming Facebook
 * requests to accept, and an out-of-fuel window. The show methods for the friend and request lists
 * only record which window is wanted in `current`; after login and atlas loading, `AtlassLoaded`
 * reads `current` and builds the rows. Each row is a clone of the `_conteiner` template kept in
 * `conteiners`, and its toggles call back into `buttonAcStan` or `buttonSentStan` to switch the
 * action button. Opening saves `Game.currentState` in `state` and switches to the mailBox state;
 * closing restores it once the hide animation finishes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class mailBoxView : mailBoxModel
{
    [Header("EndFuel")]
    [SerializeField]
    private GameObject _windowEndFuel = null;
    [SerializeField]
    private Button _buttonEndFuelClose = null;
    [SerializeField]
    private Button _buttonGetFuel = null;
    [SerializeField]
    private Button _buttonAskFriend = null;
    [Header("Mail")]
    [SerializeField]
    private GameObject _windowMail = null;
    [SerializeField]
    private GameObject _labelmail = null;
    [SerializeField]
    private Button _buttonMesagesClose = null;
    [SerializeField]
    private Button _buttonCheskAllMesage = null;
    [SerializeField]
    private Button _buttonAccept = null;
    /// <summary>
    /// Each action has a live Button and a "No" placeholder object; the code keeps at most one of
    /// each pair active.
    /// </summary>
    [SerializeField]
    private GameObject _buttonAcceptNo = null;
    [Header("Ask")]
    [SerializeField]
    private GameObject _labelAskl = null;
    [SerializeField]
    private Button _buttonSend = null;
    [SerializeField]
    private GameObject _buttonSendNo = null;

    [SerializeField]
    private mailBoxContainer _conteiner = null;
    [SerializeField]
    private GameObject Shade = null;
    [SerializeField]
    private GameObject parent = null;
    /// <summary>
    /// Rows built by the current show call; emptied by Clear and pruned as requests are accepted.
    /// </summary>
    private List<mailBoxContainer> conteiners = new List<mailBoxContainer>();
    public Animation _animationShadow;
    public Animation _animationPanel;
    /// <summary>
    /// Which popup is open; `defaul` means none, so Closewindow does nothing.
    /// </summary>
    private enum window
    {
        ask,
        mail,
        end,
        defaul
    }
    /// <summary>
    /// Starts as an empty delegate, so invoking it with no subscribers does not throw; raised with
    /// true only after the mail/ask window finishes hiding.
    /// </summary>
    public static Action<bool> closeMailPanel = delegate { };
    private window current = window.defaul;
    /// <summary>
    /// Game state from before the popup opened, restored by both close handlers.
    /// </summary>
    private Game.gameState state;
    public override void OnEnable()
    {
        base.OnEnable();
        // The subscriptions here and in OnDisable must stay symmetric, or a re-enabled view would
        // run each handler twice.
        QuitGame.OnQuitAction += Closewindow;
        AttachEvents();
    }
    public override void OnDisable()
    {
        base.OnDisable();
        QuitGame.OnQuitAction -= Closewindow;
        DetachEvents();
    }

    private void DetachEvents()
    {
        _buttonAskFriend.onClick.RemoveListener(OnBtnShowAskClick);
        _buttonEndFuelClose.onClick.RemoveListener(OnButtonCloseEndFuelClick);
        _buttonMesagesClose.onClick.RemoveListener(OnButtonClosemailClick);
        _buttonCheskAllMesage.onClick.RemoveListener(OnBtnCheckAllClick);
        _buttonSend.onClick.RemoveListener(OnBtnSendClisk);
        _buttonAccept.onClick.RemoveListener(OnBtnAcceptClick);
        _buttonGetFuel.onClick.RemoveListener(OnButtonGetFuelClick);
    }

    private void AttachEvents()
    {
        _buttonAskFriend.onClick.AddListener(OnBtnShowAskClick);
        _buttonEndFuelClose.onClick.AddListener(OnButtonCloseEndFuelClick);
        _buttonMesagesClose.onClick.AddListener(OnButtonClosemailClick);
        _buttonCheskAllMesage.onClick.AddListener(OnBtnCheckAllClick);
        _buttonSend.onClick.AddListener(OnBtnSendClisk);
        _buttonAccept.onClick.AddListener(OnBtnAcceptClick);
        _buttonGetFuel.onClick.AddListener(OnButtonGetFuelClick);
    }
    /// <summary>
    /// Quit closes whatever is open; ask and mail share one window object, so both go through the
    /// mail close path.
    /// </summary>
    private void Closewindow()
    {
        switch (current)
        {
            case window.ask:
                OnButtonClosemailClick();
                break;
            case window.mail:
                OnButtonClosemailClick();
                break;
            case window.end:
                OnButtonCloseEndFuelClick();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Logged in, the list is built only after LoadAtlas finishes (see AtlassLoaded); logged out,
    /// the window opens with no rows.
    /// </summary>
    public void OnBtnMailFuel()
    {

        current = window.mail;
        if (isLogged)
        {
            LoadAtlas();

        }
        else
        {
            ShowMailFuel(null);
        }
    }

    public void OnBtnShowAskClick()
    {
        current = window.ask;
        // Logged out, Login is started instead; onLogin then calls LoadAtlas, which shows this
        // window because `current` is already ask.
        if (isLogged)
        {
            LoadAtlas();
        }
        else
        {
            Login();
        }
    }
    public override void onLogin(bool success)
    {
        base.onLogin(success);

        if (success)
        {
            // One-time login bonus: when neither flag is set, both are set, 3 fuel is added, and
            // the currency and fuel displays are refreshed.
            if (!Progress.game.isOpenBox && !SettingsWindowView.flag)
            {
                Progress.game.isOpenBox = true;
                GameEnergy.AddFuel(3);
                GameEnergy.Reset();

                if (!SettingsWindowView.flag)
                {
                    SettingsWindowView.flag = true;
                }

                InterfaceControllersView.OnCurrencyChangedAct();
                InterfaceControllersView.OnFuelChangedAct();
            }
            // Runs on every successful login; if `current` is defaul, AtlassLoaded builds nothing.
            LoadAtlas();
        }
    }

    protected override void AtlassLoaded()
    {
        base.AtlassLoaded();
        if (current == window.ask)
        {
            ShowAskFuel();
        }
        else if (current == window.mail)
        {

            // A null list (logged out) leaves the window empty, because ShowMailFuel returns right
            // after the layout is set.
            ShowMailFuel(GetUniqueRequests());
        }
    }

    private void ShowMailFuel(System.Collections.Generic.List<Lorvizo.Social.FBRequest> list)
    {
        _animationShadow.gameObject.SetActive(true);

        ActiveAnimation.Play(_animationShadow, "shade_show", AnimationOrTween.Direction.Forward);
        ActiveAnimation.Play(_animationPanel, "pane_show", AnimationOrTween.Direction.Forward);

        // Mail view hides the send pair and starts with accept disabled until a take toggle is
        // turned on.
        _buttonSendNo.SetActive(false);
        _buttonSend.gameObject.SetActive(false);
        _buttonAcceptNo.SetActive(true);
        _buttonAccept.gameObject.SetActive(false);
        

        state = Game.currentState;
        Game.OnStateChange(Game.gameState.mailBox);

        // Rows from an earlier show are dropped before new ones are built.
        Clear();

        Shade.SetActive(true);
        _labelmail.SetActive(true);
        _labelAskl.SetActive(false);

        _windowMail.SetActive(true);
        _windowEndFuel.SetActive(false);

        if (list == null) return;

        for (int i = 0; i < list.Count; i++)
        {
            // Deleted requests get no row.
            if (list[i].State == Lorvizo.Social.FBRequest.FBRequestState.Deleted) continue;

            GameObject conteiner = GameObject.Instantiate(_conteiner.gameObject);
            conteiner.transform.SetParent(_conteiner.gameObject.transform.parent.transform);
            mailBoxContainer controller = conteiner.GetComponent<mailBoxContainer>();

            // List.Find returns null when the sender is not among the leaderboard users, so
            // `friend` can be null here.
            Lorvizo.Social.FBUser friend = Lorvizo.Social.FBLeaderboard.users.Find(fbu => { return fbu.userID.Equals(list[i].FromId); });

            if (list[i].ActionType == Lorvizo.Social.FBRequest.FBRequestActionType.AskFor)
            {
                // The "ask" and "send" type strings are the ones OnBtnAcceptClick checks to choose
                // between returning a gift and adding fuel.
                controller.ShowTake(friend, Atlas.instance.atlasesCircle, "ask", list[i], buttonAcStan);
            }
            else if(list[i].ActionType == Lorvizo.Social.FBRequest.FBRequestActionType.Send)
            {
                controller.ShowTake(friend, Atlas.instance.atlasesCircle, "send", list[i], buttonAcStan);
            }

            // SetParent keeps world scale by default, so the local scale is reset to 1 after
            // reparenting.
            conteiner.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            conteiner.SetActive(true);
            conteiners.Add(controller);
        }
    }

    /// <summary>
    /// Toggle callback for the ask list: shows the live Send button when at least one send toggle
    /// is on, otherwise its placeholder.
    /// </summary>
    void buttonSentStan()
    {
        bool find = false;
        foreach (mailBoxContainer c in conteiners)
        {
            if (c._togleSend.isOn) find = true;
        }

        if(find)
        {
            _buttonSendNo.SetActive(false);
            _buttonSend.gameObject.SetActive(true);
        }
        else
        {
            _buttonSendNo.SetActive(true);
            _buttonSend.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same check for the mail list, using take toggles and the Accept pair.
    /// </summary>
    void buttonAcStan()
    {
        bool find = false;
        foreach(mailBoxContainer c in conteiners)
        {
            if (c._togleTake.isOn) find = true;
        }

        if (find)
        {
            _buttonAcceptNo.SetActive(false);
            _buttonAccept.gameObject.SetActive(true);
        }
        else
        {
            _buttonAcceptNo.SetActive(true);
            _buttonAccept.gameObject.SetActive(false);
        }
    }


    private void ShowAskFuel()
    {
        _animationShadow.gameObject.SetActive(true);

        ActiveAnimation.Play(_animationShadow, "shade_show", AnimationOrTween.Direction.Forward);
        ActiveAnimation.Play(_animationPanel, "pane_show", AnimationOrTween.Direction.Forward);

        // Ask view hides the accept pair and starts with Send disabled.
        _buttonAcceptNo.SetActive(false);
        _buttonAccept.gameObject.SetActive(false);
        _buttonSendNo.SetActive(true);
        _buttonSend.gameObject.SetActive(false);

        state = Game.currentState;
        Game.OnStateChange(Game.gameState.mailBox);

        Clear();

        _labelmail.SetActive(false);
        _labelAskl.SetActive(true);

        _windowMail.SetActive(true);
        _windowEndFuel.SetActive(false);

        for (int i = 0; i < Lorvizo.Social.FBLeaderboard.users.Count; i++)
        {
            // The signed-in user is left out of the friend list.
            if (Lorvizo.Social.FBLeaderboard.users[i].userID != Lorvizo.Social.FBLeaderboard.CurrentUser.userID)
            {
                GameObject conteiner = GameObject.Instantiate(_conteiner.gameObject);
                conteiner.transform.SetParent(_conteiner.gameObject.transform.parent.transform);
                mailBoxContainer controller = conteiner.GetComponent<mailBoxContainer>();
                controller.ShowSend(Lorvizo.Social.FBLeaderboard.users[i],
                    Atlas.instance.atlasesCircle, buttonSentStan);
                conteiner.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                conteiner.SetActive(true);
                conteiners.Add(controller);
            }
        }
    }

    public void OnBtnShowEndFuelClick()
    {
        ShowEndFuel();
    }

    private void ShowEndFuel()
    {
        _animationShadow.gameObject.SetActive(true);
        ActiveAnimation.Play(_animationShadow, "shade_show", AnimationOrTween.Direction.Forward);
        ActiveAnimation.Play(_animationPanel, "pane_show", AnimationOrTween.Direction.Forward);

        // Unlike the list views, this one sets `current` itself and builds no rows.
        current = window.end;
        state = Game.currentState;
        Game.OnStateChange(Game.gameState.mailBox);

        _windowMail.SetActive(false);
        _windowEndFuel.SetActive(true);
    }

    private void OnButtonCloseEndFuelClick()
    {
        // `current` is reset at once so a quit during the hide animation does not start a second
        // close.
        current = window.defaul;
        ActiveAnimation.Play(_animationShadow, "shade_hide", AnimationOrTween.Direction.Forward);
        ActiveAnimation findAndPlay = ActiveAnimation.Play(_animationPanel, "pane_hide", AnimationOrTween.Direction.Forward);
        // State restore and hiding wait until pane_hide finishes, so the panel stays visible while
        // it animates out.
        findAndPlay.onFinished.Add(new EventDelegate(() =>
        {
            Game.OnStateChange(state);
            _windowEndFuel.SetActive(false);
            _animationShadow.gameObject.SetActive(false);
        }));
    }

    private void OnButtonClosemailClick()
    {
        current = window.defaul;
        ActiveAnimation.Play(_animationShadow, "shade_hide", AnimationOrTween.Direction.Forward);
        ActiveAnimation findAndPlay = ActiveAnimation.Play(_animationPanel, "pane_hide", AnimationOrTween.Direction.Forward);
        findAndPlay.onFinished.Add(new EventDelegate(() =>
        {
            Game.OnStateChange(state);
            _windowMail.SetActive(false);
            closeMailPanel(true);
            _animationShadow.gameObject.SetActive(false);
        }));
    }

    private void OnButtonGetFuelClick()
    {
        // Hands off to the base class coroutine; false is passed through unchanged.
        StartCoroutine(InitGetCoinsAndFuel(false));
    }

    public override void SendAsk(List<string> ids)
    {
        // After the base sends the request, every toggle is cleared so the next selection starts
        // empty.
        base.SendAsk(ids);
        foreach (mailBoxContainer m in conteiners)
        {
            m._togleSend.isOn = false;
            m._togleTake.isOn = false;
        }
    }
    private void OnBtnAcceptClick()
    {
        List<string> accept_ids = new List<string>();
        List<mailBoxContainer> remove = new List<mailBoxContainer>();

        foreach (mailBoxContainer m in conteiners)
        {

            // An accepted ask request is answered with a gift: the sender's ID is collected here
            // and all are sent together after the loop.
            if (m.type == "ask" && m._togleTake.isOn)
            {
                FBMail.RemoveRequest(m.rec);
                accept_ids.Add(m.user.userID);

                remove.Add(m);
                // Destroy takes effect at the end of the frame, so `m` stays usable for the rest
                // of this pass.
                Destroy(m.gameObject);
            }
            else if (m.type == "send" && m._togleTake.isOn)
            {
                FBMail.RemoveRequest(m.rec);

                // Fuel is capped: with energy 4 and maximum 5, 5 <= 5 adds one; at 5, 6 > 5 adds
                // nothing, yet the request is still removed.
                if (GameEnergy.GetEnergy + 1 <= GameEnergy.GetMaximum)
                {
                    GameEnergy.AddFuel(1);
                }
                InterfaceControllersView.OnFuelChangedAct();

                remove.Add(m);
                Destroy(m.gameObject);
            }

        }
        // Rows are removed from `conteiners` in a separate loop because changing a List during its
        // own foreach throws.
        foreach (mailBoxContainer m in remove)
        {
            conteiners.Remove(m);
        }
        buttonAcStan();
        // One SendGift call covers every accepted ask; it is skipped when none were accepted.
        if (accept_ids.Count > 0) Lorvizo.Social.FBLeaderboard.SendGift(FBMail.TitleSend, FBMail.MessageSend, "YOUR_GIFT_OBJECT_ID", null, accept_ids.ToArray());
    }

    private void OnBtnSendClisk()
    {
        List<string> sends_ids = new List<string>();

        foreach (mailBoxContainer m in conteiners)
        {
            if (m._togleSend.isOn)
            {
                sends_ids.Add(m.user.userID);
            }
        }
        // SendAsk clears every toggle, so the following buttonSentStan falls back to the
        // placeholder.
        if (sends_ids.Count != 0)
            SendAsk(sends_ids);
        buttonSentStan();
    }

    private void OnBtnCheckAllClick()
    {

        // `b` is true only when no row has its send toggle on, so the click selects everything; if
        // any is on, it clears everything. Example: three rows with one selected gives b false, so
        // all are cleared.
        bool b = conteiners.Find((c) =>
        {
            bool stan = true;
            return c._togleSend.isOn == stan;
        }) == null;

        // Both toggles are set alike, so in mail view a second click finds send toggles on and
        // clears all.
        foreach (mailBoxContainer m in conteiners)
        {
            m._togleSend.isOn = b;
            m._togleTake.isOn = b;
        }

        // With at least one row `bb` equals `b`; with no rows it stays false and the placeholder
        // is shown.
        bool bb = false;

        foreach (mailBoxContainer m in conteiners)
        {
            if (m._togleTake.isOn || m._togleSend.isOn)
            {
                bb = true;
            }
        }

        if (current == window.mail)
        {
            if (bb)
            {
                _buttonAcceptNo.SetActive(false);
                _buttonAccept.gameObject.SetActive(true);
            }
            else
            {
                _buttonAcceptNo.SetActive(true);
                _buttonAccept.gameObject.SetActive(false);
            }
        }
        if(current == window.ask)
        {
            if (bb)
            {
                _buttonSendNo.SetActive(false);
                _buttonSend.gameObject.SetActive(true);
            }
            else
            {
                _buttonSendNo.SetActive(true);
                _buttonSend.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the list is emptied here; the row objects are removed through `parent`.
    /// </summary>
    private void Clear()
    {
        conteiners.Clear();

        // Destroy is deferred until the end of the frame, so childCount and the indexes stay fixed
        // while this loop runs.
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            // The child with this exact name is never destroyed.
            if (parent.transform.GetChild(i).gameObject.name != "itm_mailMsg_noTxt_1")
            {
                Destroy(parent.transform.GetChild(i).gameObject);
            }
        }
    }
}
