/*
 * Runs a star-rating popup. The static Show loads the restoreProgress scene additively if
 * RestoreAndSaveRoot is not found, then one frame later finds the window, calls Init and stores
 * the yes and no callbacks. While the pointer is held inside the area bounded by four marker
 * transforms, its horizontal position sets the stars and reveals the rate button. Rate runs onYes,
 * logs the star count and opens the store link; the close button runs onNo. Both end in Close,
 * which hides the roots, clears the callbacks and removes the listeners so the next Init adds them
 * only once.
 */
using System.Collections;
using Lorvizo.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : MonoBehaviour {

    [SerializeField]
    private GameObject _root;
    
    [SerializeField]
    private GameObject _rootRate;

    [SerializeField]
    private Button _buttonClose;

    [SerializeField]
    private Button _buttonRate;

    [SerializeField]
    private Button _buttonFeedback;

    [SerializeField]
    private GameObject _objectButtonRateInactive;

    [SerializeField]
    private Toggle[] stars;

    /// <summary>
    /// These are cleared by Close, so each callback fires at most once per showing.
    /// </summary>
    public static UnityEngine.Events.UnityAction onYesAction;
    public static UnityEngine.Events.UnityAction onNoAction;

    public GameObject fluffyRestore;
    public GameObject fluffyRate;

    /// <summary>
    /// These are compared directly with Input.mousePosition, so their positions must be in screen
    /// pixels.
    /// </summary>
    public Transform leftMarker;
    public Transform rightMarker;
    public Transform topMarker;
    public Transform bottomMarker;

    public Animation _animationShadow;
    public Animation _animationPanel;

    public static bool IsOpened;

    /// <summary>
    /// False until the first press inside the star area, which keeps the real rate button hidden
    /// until a choice is made.
    /// </summary>
    private bool _isRateActive;

    private void OnEnable()
    {
    }

    public void Init()
    {
        _isRateActive = false;

        fluffyRate.SetActive(true);
        fluffyRestore.SetActive(false);
        AddListeners();
        _root.SetActive(true);
        _rootRate.SetActive(true);
        _buttonRate.gameObject.SetActive(false);
        // A placeholder stands in for the rate button until a star is chosen.
        _objectButtonRateInactive.SetActive(true);
        for (int i = 0; i < stars.Length; i++)
            stars[i].isOn = false;

        _animationShadow.gameObject.SetActive(true);
        ActiveAnimation.Play(_animationShadow, "shade_show", AnimationOrTween.Direction.Forward);
        ActiveAnimation.Play(_animationPanel, "pane_show", AnimationOrTween.Direction.Forward);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the window without calling onNoAction.
            Close();
            return;
        }

        if (!Input.GetMouseButton(0) && Input.touches.Length == 0)
            return;

        // The bounds are strict, so a pointer exactly on a marker is ignored.
        if (Input.mousePosition.x > leftMarker.position.x && Input.mousePosition.x < rightMarker.position.x && Input.mousePosition.y > bottomMarker.position.y && Input.mousePosition.y < topMarker.position.y)
        {
            if (!_isRateActive)
            {
                _buttonRate.gameObject.SetActive(true);
                _objectButtonRateInactive.SetActive(false);
                _isRateActive = true;
            }

            // With left 100, right 600 and the pointer at 380, normX is 0.56, so index is 2 and
            // three stars light up.
            var delta = rightMarker.position.x - leftMarker.position.x;
            var length = Input.mousePosition.x - leftMarker.position.x;
            var normX = length / delta;

            // Each 0.2 of the width is one star; inside the bounds normX stays below 1, so index
            // runs from 0 to 4.
            var index = (int)(normX / 0.2f);
            SetStars(index);
        }
    }

    private void SetStars(int index)
    {
        // Stars 0 through index are turned on and the rest are turned off.
        for (int i = 0; i <= index; i++)
            stars[i].isOn = true;
        for (int i = index + 1; i < stars.Length; i++)
            stars[i].isOn = false;
    }

    private void AddListeners()
    {
        // The implicit bool check of a UnityEngine.Object skips buttons that are not assigned.
        if (_buttonClose)
        {
            _buttonClose.onClick.AddListener(OnButtonCloseClick);
        }
        if (_buttonRate)
        {
            _buttonRate.onClick.AddListener(OnButtonRateClick);
        }
        if (_buttonFeedback)
        {
            _buttonFeedback.onClick.AddListener(OnButtonFeedbackClick);
        }
    }

    private void RemoveListeners()
    {
        if (_buttonClose)
        {
            _buttonClose.onClick.RemoveAllListeners();
        }

        if (_buttonRate)
        {
            _buttonRate.onClick.RemoveAllListeners();
        }

        if (_buttonFeedback)
        {
            _buttonFeedback.onClick.RemoveAllListeners();
        }
    }

    private void OnButtonRateClick()
    {
        if (onYesAction != null)
            onYesAction();

        var rate = 0;

        // The count equals the chosen index plus one, because SetStars lights a contiguous run.
        foreach (var star in stars)
        {
            if (star.isOn) rate++;
        }

        AnalyticsManager.Log_Event("rate", "rate", rate.ToString());


        OpenStore();
        Close();
    }

    private void OnButtonCloseClick()
    {
        if (onNoAction != null)
            onNoAction();
        Close();
    }

    private void OnButtonFeedbackClick()
    {
        SendEmail();
    }

    public void SendEmail()
    {
        SendMail.EmailUs("SyveLix 2 - Feedback", string.Empty);
    }

    public void OpenStore()
    {
        // The Android URL is used on every platform.
        string link = RateUsLinks.Instance.url_android;

        if (link.IndexOf("syvelix") != -1)
        {
            // Only the lowercase "syvelix" in the link is rewritten before opening.
            link = link.Replace("syvelix", "SyveLix");
        }

        Application.OpenURL(link);
    }

    public void Close()
    {
        IsOpened = false;
        _root.SetActive(false);
        _rootRate.SetActive(false);
        onYesAction = null;
        onNoAction = null;
        RemoveListeners();
    }

    static public void Show(UnityEngine.Events.UnityAction onYes, UnityEngine.Events.UnityAction onNo)
    {
        // An additively loaded scene becomes usable only on a later frame, which is why
        // ShowCoroutine waits one frame before FindObjectOfType.
        if (!GameObject.Find("RestoreAndSaveRoot"))
            Application.LoadLevelAdditive("restoreProgress");

        IsOpened = true;
        // A static method has no MonoBehaviour of its own, so the coroutine runs on Game.instance.
        Game.instance.StartCoroutine(ShowCoroutine(onYes, onNo));
    }

    static IEnumerator ShowCoroutine(UnityEngine.Events.UnityAction onYes, UnityEngine.Events.UnityAction onNo)
    {
        yield return 0;
        var win = GameObject.FindObjectOfType<RateUsWindow>();
        win.Init();
        // The callbacks are set after Init, and nothing in Init touches them.
        RateUsWindow.onYesAction = onYes;
        RateUsWindow.onNoAction = onNo;
        yield break;
    }
}
