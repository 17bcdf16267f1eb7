/*
 * Runs a staged garage tutorial that highlights UI elements by moving them under a holder
 * transform above a translucent overlay. On each enable, WaitAndShow waits for the preloader to
 * close. It then shows the fortune step if the fortune flag is unset, granting one candy.
 * Otherwise, if the garage flag is unset, it shows the upgrades step, granting 300 currency, and
 * the clothing step follows from the upgrades close button. Each highlighted element is wrapped in
 * a Transforms record that remembers its original parent, so HideTutorial can put it back. The GO
 * button is rewired to a final fuel step that takes fuel for the race and loads the trip scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class TutorialGarage : MonoBehaviour
{
    /// <summary>
    /// WaitAndShow yields every frame while this object is active, so no step starts before it
    /// hides.
    /// </summary>
    public GameObject preloader;
    /// <summary>
    /// Overlay turned on for each step; highlighted elements sit above it because they are moved
    /// under holder.
    /// </summary>
    public Image transperent;
    /// <summary>
    /// Common parent that every ShowTutorial call moves its element into.
    /// </summary>
    public Transform holder;

    public GameObject windowFortune;
    public Button btnCloseUpgrades;
    public GameObject windowUpgrades;
    public Button btnCloseClosing;
    public GameObject windowClosing;
    public Button btnFortune;
    public Button btnFortuneClose;

    public Button btnUpgrades;
    public Transform panelUpgrades;
    public Button btnClothing;
    public Transform panelCustomization;
    /// <summary>
    /// WaitAndShow and WaitAndShowPanel wait on whichever entry is active; every entry is also
    /// registered in Awake as a highlightable element.
    /// </summary>
    public List<Animation> otherAnimations;

    public GameObject windowFuel;
    public GameObject fuelObj;
    public Button btnCloseFuel;
    public Button btnGO;
    public Text tutorialTextEveryRace;

    /// <summary>
    /// Pairs a UI transform with the parent it had at construction, so ShowTutorial moves it into
    /// tTutorial and HideTutorial returns it; repeating either call just sets the same parent
    /// again.
    /// </summary>
    class Transforms
    {
        public Transform tObject;
        public Transform tParent;
        public Transform tTutorial;

        public Transforms(Transform tObject, Transform tTutorial)
        {
            this.tObject = tObject;
            // The parent is captured once, so HideTutorial returns the object here even if
            // something else reparented it in between.
            this.tParent = tObject.parent;
            this.tTutorial = tTutorial;
        }

		public void ShowTutorial()
		{
			tObject.SetParent(tTutorial);
		}
		public void HideTutorial()
		{
			tObject.SetParent(tParent);
		}
    }
    /// <summary>
    /// Show and Hide methods search this list by Transform reference, so an element must be
    /// registered in Awake before any step tries to highlight it.
    /// </summary>
    List<Transforms> tutorialTransforms = new List<Transforms>();

    void Awake()
    {
        // The close button stays hidden during the fortune step; clicking btnFortune itself ends
        // that step.
        btnFortuneClose.gameObject.SetActive(false);
        btnFortune.onClick.AddListener(HideFortuneTutorial);
        // Closing the upgrades step switches to the clothing tab by invoking its click, then waits
        // for the customization panel animation to stop before showing the clothes step.
        btnCloseUpgrades.onClick.AddListener(() =>
        {
            HideUpgradesTutorial();
            btnClothing.onClick.Invoke();
            StartCoroutine(WaitAndCall(panelCustomization.GetComponent<Animation>(), () =>
            {
                ShowClothesTutorial();
            }));
        });
        // Ending the clothes step returns every registered element to its captured parent, not
        // only the clothing ones.
        btnCloseClosing.onClick.AddListener(() =>
        {
            HideClothesTutorial();            
            tutorialTransforms.ForEach(tt => tt.HideTutorial());
        }
        );

        // Any clothing tab click returns every highlighted element except the clothing button,
        // which stays where it is.
        btnClothing.onClick.AddListener(() =>
        {
            tutorialTransforms.ForEach(tt =>
            {
                if (tt.tObject != btnClothing.transform)
                    tt.HideTutorial();
            });
        });

        foreach (var a in otherAnimations)
        {
            tutorialTransforms.Add(new Transforms(a.transform, holder));
        }

        tutorialTransforms.Add(new Transforms(btnFortune.transform, holder));
        tutorialTransforms.Add(new Transforms(btnUpgrades.transform, holder));
        tutorialTransforms.Add(new Transforms(panelUpgrades.transform, holder));

        tutorialTransforms.Add(new Transforms(btnClothing.transform, holder));
        tutorialTransforms.Add(new Transforms(panelCustomization.transform, holder));
    }

    /// <summary>
    /// Runs on every enable, so the Progress flags alone decide which step, if any, appears.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(WaitAndShow());
    }

    IEnumerator WaitAndShow()
    {
        Button[] btns = null;

        while (preloader.activeSelf)
            yield return null;

        // The flag is set before the step is shown; when HideFortuneTutorial restarts WaitAndShow,
        // this branch is skipped and the garage branch runs.
        if (!Progress.tutorial.isFortuneShown)
        {
            Progress.game.candy += 1;
            Progress.tutorial.isFortuneShown = true;
            
            StartCoroutine(WaitAndCall(panelUpgrades.GetComponent<Animation>(), () =>
            {
                ShowFortuneTutorial();
            }));
        }
        else if (!Progress.tutorial.isGarageShown)
        {
            // Waits first for this object's animation, then for the active otherAnimations entry,
            // before granting the reward.
            while (GetComponent<Animation>().isPlaying)
                yield return null;

            while (otherAnimations.Find(aa => aa.gameObject.activeSelf).isPlaying)
                yield return null;

				while (otherAnimations.Find(aa => aa.gameObject.activeSelf).isPlaying)
					yield return null;

			while (otherAnimations.Find(aa => aa.gameObject.activeSelf).isPlaying)
				yield return null;


            Progress.game.currency += 300; 
            Progress.tutorial.isGarageShown = true;
            
            // Passing true also collects buttons on inactive children. Each click returns the
            // customization panel to its parent and highlights whichever animated panel becomes
            // active next.
            btns = panelCustomization.GetComponentsInChildren<Button>(true);

            foreach (var b in btns)
            {
                b.onClick.AddListener(() =>
                {
                    tutorialTransforms.Find(tt => tt.tObject == panelCustomization).HideTutorial();
                    StartCoroutine(WaitAndShowPanel());
                });
            }

            StartCoroutine(WaitAndCall(panelUpgrades.GetComponent<Animation>(), () =>
            {
                ShowUpgradesTutorial();
            }));

            // Clearing GO's existing handlers means its next click opens the fuel step instead of
            // its usual action.
            btnGO.onClick.RemoveAllListeners();
            btnGO.onClick.AddListener(ShowFuelAndGOTutorial);
        }
    }

    /// <summary>
    /// Polls each frame until some otherAnimations entry is active, waits for its animation to
    /// finish, then highlights that entry.
    /// </summary>
    IEnumerator WaitAndShowPanel()
    {
        var anim = otherAnimations.Find(aa => aa.gameObject.activeSelf);

        while (anim == null)
        {
            anim = otherAnimations.Find(aa => aa.gameObject.activeSelf);
            yield return null;
        }
        while (anim.isPlaying)
            yield return null;

        tutorialTransforms.Find(tt => tt.tObject == anim.transform).ShowTutorial();
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine, so if anim is not
    /// playing, call runs immediately.
    /// </summary>
    IEnumerator WaitAndCall(Animation anim, Action call)
    {
        while (anim.isPlaying)
            yield return null;

        call();
    }

    /// <summary>
    /// The button's transition and Animator are turned off while ScaleButton pulses its scale;
    /// HideFortuneTutorial turns them back on.
    /// </summary>
    void ShowFortuneTutorial()
    {
        btnFortune.transition = Selectable.Transition.None;
        btnFortune.GetComponent<Animator>().enabled = false;
        transperent.gameObject.SetActive(true);
        tutorialTransforms.Find(tt => tt.tObject == btnFortune.transform).ShowTutorial();
        windowFortune.SetActive(true);

        StartCoroutine(ScaleButton(btnFortune.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Removes itself so later fortune clicks skip this handler. StopAllCoroutines ends the
    /// ScaleButton pulse and every other coroutine on this component before WaitAndShow restarts.
    /// </summary>
    void HideFortuneTutorial()
    {
        btnFortune.onClick.RemoveListener(HideFortuneTutorial);
        btnFortune.transition = Selectable.Transition.SpriteSwap;
        btnFortune.GetComponent<Animator>().enabled = true;
        transperent.gameObject.SetActive(false);
        tutorialTransforms.Find(tt => tt.tObject == btnFortune.transform).HideTutorial();
        windowFortune.SetActive(false);

        StopAllCoroutines();
        StartCoroutine(WaitAndShow());
    }

    void ShowUpgradesTutorial()
    {
        transperent.gameObject.SetActive(true);
        tutorialTransforms.Find(tt => tt.tObject == btnUpgrades.transform).ShowTutorial();
        tutorialTransforms.Find(tt => tt.tObject == panelUpgrades).ShowTutorial();
        windowUpgrades.SetActive(true);
    }

    void HideUpgradesTutorial()
    {
        transperent.gameObject.SetActive(false);
        tutorialTransforms.Find(tt => tt.tObject == btnUpgrades.transform).HideTutorial();
        tutorialTransforms.Find(tt => tt.tObject == panelUpgrades).HideTutorial();
        windowUpgrades.SetActive(false);
    }

    void ShowClothesTutorial()
    {
        transperent.gameObject.SetActive(true);
        tutorialTransforms.Find(tt => tt.tObject == btnClothing.transform).ShowTutorial();
        tutorialTransforms.Find(tt => tt.tObject == panelCustomization).ShowTutorial();
        windowClosing.SetActive(true);
    }
    void HideClothesTutorial()
    {
        transperent.gameObject.SetActive(false);
        tutorialTransforms.Find(tt => tt.tObject == btnClothing.transform).HideTutorial();
        tutorialTransforms.Find(tt => tt.tObject == panelCustomization).HideTutorial();
        windowClosing.SetActive(false);
        // Index 0 puts the panel first among its siblings, so it draws behind them.
        panelCustomization.SetSiblingIndex(0);
    }

    void ShowFuelAndGOTutorial()
    {
        // Replaces every "*" with the per-start energy cost; with eachStart 5, "costs * fuel"
        // becomes "costs 5 fuel", and a second call changes nothing.
        tutorialTextEveryRace.text = tutorialTextEveryRace.text.Replace("*", PriceConfig.instance.energy.eachStart.ToString());

        tutorialTransforms.ForEach(tt => tt.HideTutorial());

        transperent.gameObject.SetActive(true);

        // These two are moved directly rather than through Transforms, so the ForEach above does
        // not return them.
        fuelObj.transform.SetParent(holder);
        btnGO.transform.SetParent(holder);

        btnGO.transition = Selectable.Transition.None;
        btnGO.onClick.RemoveAllListeners();
        btnGO.GetComponent<Animator>().enabled = false;

        windowFuel.SetActive(true);

        StartCoroutine(ScaleButton(btnGO.GetComponent<RectTransform>()));

        // Both paths reach AnimateFuelAndGo: a direct GO click, and the close button, which
        // restores GO's look and scale and then invokes the same click.
        btnGO.onClick.AddListener(() =>
        {
            StartCoroutine(AnimateFuelAndGo());
        });

        btnCloseFuel.onClick.AddListener(() =>
        {
            windowFuel.SetActive(false);
            btnGO.transition = Selectable.Transition.SpriteSwap;
            btnGO.GetComponent<Animator>().enabled = true;
            btnGO.GetComponent<RectTransform>().localScale = Vector3.one;
            btnGO.onClick.Invoke();
        });
    }

    void HideFuelTutorial()
    {
        transperent.gameObject.SetActive(false);
    }

    /// <summary>
    /// GO's listeners are cleared first, so further clicks cannot start a second run. int.Parse
    /// throws if the counter text is not an integer.
    /// </summary>
    IEnumerator AnimateFuelAndGo()
    {
		Audio.PlayAction(Audio.Action.OnStartGame);
        btnGO.onClick.RemoveAllListeners();
        Text fuelCounter = fuelObj.transform.Find("Fuel_counter_text").GetComponent<Text>();
        int currentFuel = int.Parse(fuelCounter.text);

        GameEnergy.GetFuelForRace();

        // The clone becomes the "- cost" label that drifts below the fuel counter.
        GameObject newCounter = GameObject.Instantiate<GameObject>(fuelCounter.gameObject, fuelCounter.transform.position, fuelCounter.transform.rotation);
        newCounter.transform.SetParent(fuelCounter.transform.parent);
        newCounter.transform.localScale = fuelCounter.transform.localScale;
        newCounter.GetComponent<Text>().text = "- " + string.Format("{0}",PriceConfig.instance.energy.eachStart);
        // 100 steps of 0.5 units with 0.01 s real-time waits move the label 50 world units down
        // over about one second of unscaled time.
        float byY = 100;
        while (byY > 0)
        {
            newCounter.transform.position += Vector3.down*0.5f;
            byY = byY - 1;
            yield return Utilities.WaitForRealSeconds(0.01f);
        }


        Progress.statistics.days++;
        Game.LoadLevel(Game.Scene.Trip);

    }

    /// <summary>
    /// Grows the scale by 0.005 per frame until it passes 1.14, then shrinks it until it drops
    /// below 1, forever. It ends only when the coroutines are stopped or the object is disabled.
    /// </summary>
    IEnumerator ScaleButton(RectTransform tr)
    {
        float scale = 1f;
        bool isUp = true;
        while (true)
        {
            scale += isUp ? 0.005f : -0.005f;

            tr.localScale = Vector3.one * scale;
            if (isUp && scale > 1.14f || !isUp && scale < 1f)
            {
                isUp = !isUp;
            }
            tr.localScale = Vector3.one * scale;
            yield return null;
        }
    }
}
