/*
 * Shows one named group of tutorial objects at a time, with a character that animates in and out
 * on whichever of two Animation components is active. ShowBob hides every set, shows the matching
 * one and runs the show animation. After that animation ends, a touch or a five-second wait calls
 * ClearBob, whose coroutine plays the hide animation and then hides the current set. Two flags
 * coordinate Update with these coroutines: one marks that a set is shown, and the other blocks
 * touch dismissal while an animation is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMarket : MonoBehaviour
{
    private const string SHOW_TUTORIAL_OFFICE = "show_ofiiceTuttor";
    
    private const string HIDE_TUTORIAL_OFFICE = "hide_ofiiceTuttor";
    
    private const string SHOW_TUTORIAL = "show_tuttorial";
    
    private const string HIDE_TUTORIAL = "hide_tuttorial";
    
    public Animation bobAnim;

    public Animation bobOfficeAnim;

    private bool isSomethingActive;
    
    private bool canExitTutorial;

    /// <summary>
    /// Each enable starts with nothing marked as shown and with dismissal allowed.
    /// </summary>
    private void OnEnable()
    {
        isSomethingActive = false;
        canExitTutorial = true;
    }

    private TutorialSet _currentSet;

    public List<TutorialSet> tutorialSets = new List<TutorialSet>();

    [System.Serializable]
    public class TutorialSet
    {
        public string name;
        public GameObject[] items;
    }

    public void ShowBob(string type)
    {
        TutorialSet cSet = tutorialSets.Find((set) => type == set.name);

        // Every item of every set is hidden first, so only the requested set stays visible.
        for (int i = 0; i < tutorialSets.Count; i++)
        {
            var curSet = tutorialSets[i];
            for (int j = 0; j < curSet.items.Length; j++)
            {
                curSet.items[j].SetActive(false);
            }
        }
        // If several sets share the name, each is shown and the last one becomes _currentSet. An
        // unknown name leaves everything hidden but still starts the show animation.
        for (int i = 0; i < tutorialSets.Count; i++)
        {
            var curSet = tutorialSets[i];
            var needShow = curSet.name == type;
            if (!needShow)
                continue;

            _currentSet = curSet;
            isSomethingActive = true;
            
            for (int j = 0; j < curSet.items.Length; j++)
            {
                curSet.items[j].SetActive(true);
            }
        }
        
        StartCoroutine(WaitForBob());
    }

    IEnumerator WaitForBob()
    {
        canExitTutorial = false;
        // Only one animation is played, and the regular one takes precedence when both objects are
        // active.
        if (bobAnim.gameObject.activeInHierarchy)
        {
            bobAnim.Play(SHOW_TUTORIAL);
        }
        else if (bobOfficeAnim.gameObject.activeInHierarchy)
        {
            bobOfficeAnim.Play(SHOW_TUTORIAL_OFFICE);
        }

        var time = 0f;
        while (bobAnim.isPlaying || bobOfficeAnim.isPlaying)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        // Once the show animation ends, a touch may dismiss the tutorial, or it leaves on its own
        // after the wait below.
        canExitTutorial = true;
        StartCoroutine(WaitForBobToGo());
    }
    
    IEnumerator WaitForBobToGo()
    {
        var time = 0f;

        // This uses scaled deltaTime, so while timeScale is zero the five-second countdown does
        // not advance.
        while (time < 5f)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        ClearBob();
    }

    public void ClearBob()
    {
        // Both a touch in Update and the five-second timer reach this point, and only
        // isSomethingActive gates them.
        if (!isSomethingActive)
            return;
        
        StartCoroutine(WaitForBobToLeave());
    }

    private IEnumerator WaitForBobToLeave()
    {
        // Blocks touch dismissal in Update while the hide animation runs.
        canExitTutorial = false;
        if (bobAnim.gameObject.activeInHierarchy)
        {
            bobAnim.Play(HIDE_TUTORIAL);
        }
        else if (bobOfficeAnim.gameObject.activeInHierarchy)
        {
            bobOfficeAnim.Play(HIDE_TUTORIAL_OFFICE);
        }

        while (bobAnim.isPlaying || bobOfficeAnim.isPlaying)
        {
            yield return 0;
        }

        // Hides the items of the set most recently shown by ShowBob.
        for (int i = 0; i < _currentSet.items.Length; i++)
        {
            _currentSet.items[i].SetActive(false);
        }

        isSomethingActive = false;
        canExitTutorial = true;
    }

    private void Update()
    {
        // Touches are checked only while a set is shown and no show or hide animation is in
        // progress.
        if (!isSomethingActive || !canExitTutorial)
            return;

        var isInput = false;

        // Any touch counts, whatever its phase or position.
        if (Input.touchCount > 0)
        {
            isInput = true;
        }

        if (isInput)
        {
            ClearBob();
        }
    }
}
