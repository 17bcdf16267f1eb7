/*
 * Routes in-game control input to gameplay actions. Start wires the fire button to a flag and the
 * jump button to Jump, and InitControlls supplies the fire, fire-off, jump and skill actions once.
 * Update calls Fire every frame while the fire flag is set, so holding the button gives continuous
 * fire. Static events carry weapon switches and rearm progress to whichever messengers are
 * enabled, which redraw the gun and rocket indicators.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System;

public class IGUIControllsMessenger : MonoBehaviour
{

    public static float delayJump = 0.0625f;

    /// <summary>
    /// Public and static events start with an empty delegate, so they can be invoked without a
    /// subscriber check.
    /// </summary>
    public Action OnJumpButtonClicked = delegate { };
    public Action OnFireButtonClicked = delegate { };
    public Action OnSkillButtonClicked = delegate { };

    public static Action<float> OnWeaponRearmChangedAct = delegate { };
    public static Action<bool> OnWeaponChangedAct = delegate { };

    public IGUIControllsButton buttonJump;
    public IGUIControllsButton buttonFire;
    public IGUIControllsButton buttonSkill;

    private bool init = false;

    private Action onJump;
    private Action onFire;
    private Action offFire;
    private Action onRestore;
    private Action onBerserker;
    private Action onSkill;

    public Image rearmFill;
    public Image rearmFillGun;
    public GameObject reloadGun;
    public GameObject reloadRocket;
    public GameObject readyGun;
    public GameObject readyRocket;

    public GameObject reloadingButtonFire;
    public GameObject rearmedButtonFire;

    bool _isFire = false;


    private bool canJump = true;

    /// <summary>
    /// Last states applied to the fire and jump buttons. They start true, so enabling either at the
    /// start sends nothing and only real changes reach the buttons.
    /// </summary>
    private bool l = true;
    private bool r = true;
    private bool once;
    void OnEnable()
    {
        _isFire = false;
        // Subscribed here and removed in OnDisable, so re-enabling never adds a second handler.
        OnWeaponRearmChangedAct += OnWeaponRearmChanged;
        OnWeaponChangedAct += OnWeaponChanged;
        readyGun.SetActive(false);
        reloadGun.SetActive(false);
        StartCoroutine(TMP());
    }

    /// <summary>
    /// Forces the fire flag off for the first 60 frames after enabling, so a stale press cannot
    /// fire straight away.
    /// </summary>
    IEnumerator TMP() {
        for (int i = 0; i < 60; i++) {
            _isFire = false;
            yield return 0;
        }
    }

    private void OnDisable()
    {
        OnWeaponRearmChangedAct -= OnWeaponRearmChanged;
        OnWeaponChangedAct -= OnWeaponChanged;
    }

    private void OnDestroy() {
        onJump = null;
        onFire = null;
        offFire = null;
        onRestore = null;
        onBerserker = null;
        onSkill = null;
    }



    /// <summary>
    /// true shows the rocket indicators and hides the gun ones; false does the reverse. Missing
    /// objects are skipped.
    /// </summary>
    private void OnWeaponChanged(bool car = true)
    {
        if (reloadGun)
        {
            reloadGun.SetActive(!car);
        }
        if (readyGun)
        {
            readyGun.SetActive(!car);
        }
        if (reloadRocket)
        {
            reloadRocket.SetActive(car);
        }
        if (readyRocket)
        {
            readyRocket.SetActive(car);
        }
    }

    public static void OnRearmChanged(float value) {
        OnWeaponRearmChangedAct(value);
    }
    /// <summary>
    /// Below 1, the reloading indicator shows, rearmFill is set to that fraction (0.4 fills 40%)
    /// and the gun fill is set full. At 1 or more, it swaps to the ready indicator.
    /// </summary>
    private void OnWeaponRearmChanged(float value)
    {
        if (value < 1f)
        {
            if (rearmedButtonFire.activeSelf)
            {
                rearmedButtonFire.SetActive(false);
            }
            if (!reloadingButtonFire.activeSelf)
            {
                reloadingButtonFire.SetActive(true);
            }
            rearmFill.fillAmount = value;
            rearmFillGun.fillAmount = 1f;
        }
        else
        {
            if (!rearmedButtonFire.activeSelf)
            {
                rearmedButtonFire.SetActive(true);
            }
            if (reloadingButtonFire.activeSelf)
            {
                reloadingButtonFire.SetActive(false);
            }
        }
    }

    void Start()
    {
        buttonJump.onlyClick = true;
        buttonJump.on = Jump;
        buttonFire.onlyClick = false;
        buttonFire.on = () => { 
            _isFire = true; 
        };
        // Releasing fire clears the flag before calling the fire-off action, which stops the
        // per-frame Fire calls.
        buttonFire.off = () => {
            _isFire = false;
            FireOff();
        };
    }



    public void InitControlls(Action onFire, Action offFire, Action onJump, Action onSkill) {
        // Later calls are ignored, so the first set of actions stays in place.
        if (init) return;

        this.onJump = onJump;
        this.onFire = onFire;
        this.offFire = offFire;
        this.onSkill = onSkill;
        init = true;
        canJump = true;
    }


    public void Jump() {
        // Jumps are throttled: after one jump, further calls are dropped for delayJump seconds
        // (0.0625 s by default).
        if (!canJump) return;
        StartCoroutine(WaitForJump());
        if (onJump != null)
            onJump();

        OnJumpButtonClicked();
    }



    IEnumerator WaitForJump() {
        canJump = false;
        yield return new WaitForSeconds(delayJump);
        canJump = true;
    }


    public void Skill()
    {
        if (onSkill != null)
            onSkill();

        OnSkillButtonClicked();
    }

    public void Fire() {
        if (onFire != null)
            onFire();

        OnFireButtonClicked();
    }

    public void FireOff() {
        if (offFire != null)
            offFire();
    }


    public void Restore() {
        if (onRestore != null)
            onRestore();
    }

    public void Berserker() {
        if (onBerserker != null)
            onBerserker();
    }

    public void Show() {
        buttonFire.Show();
        buttonJump.Show();
    }

    public void Hide() {
        buttonFire.Hide();
        buttonJump.Hide();
    }
    public void SetAllButtonsState(bool enabled)
    {
        SetFireButtonState(enabled);
        SetJumpButtonState(enabled);
        SetSkillButtonState(enabled);
    }
    public void SetFireButtonState(bool enabled)
    {

        if (l == enabled)
            return;
        buttonFire.Set(enabled ? IGUIControllsButton.Type.Normal : IGUIControllsButton.Type.Disabled);
        l = enabled;
    }
    public void SetJumpButtonState(bool enabled)
    {
        if (r == enabled)
            return;
        buttonJump.Set(enabled ? IGUIControllsButton.Type.Normal : IGUIControllsButton.Type.Disabled);
        r = enabled;
    }
    /// <summary>
    /// Unlike fire and jump, the skill state is not cached, so every call reaches the button.
    /// </summary>
    public void SetSkillButtonState(bool enabled)
    {

        buttonSkill.Set(enabled ? IGUIControllsButton.Type.Normal : IGUIControllsButton.Type.Disabled);
    }
    private void Update() {
        if (_isFire) {
            Fire();
        }
    }
}
