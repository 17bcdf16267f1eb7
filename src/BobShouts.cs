/*
 * Shows one speech-bubble shout at a time. A shout is picked either by list index or at random
 * among entries tagged with a ShoutEvent. A coroutine then turns on the cloud, shows only that
 * shout, plays the show animation, waits delayTime, plays the hide animation and hides the cloud
 * one second later. _isPlaying makes both entry points ignore new requests until that sequence
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BobShouts : MonoBehaviour
{
    public enum ShoutEvent
    {
        Start,
        KillEnemy,
        KillSentinel,
        Berserk,
        Turbo,
        Repair,
        Drones,
        Storm,
        AirStrike
    }

    [Serializable]
    public class Shout
    {
        public ShoutEvent eventName;
        public GameObject shout;
    }

    /// <summary>
    /// Seconds the shout stays up between the show and hide animations; the hide animation then
    /// gets a fixed extra second.
    /// </summary>
    public float delayTime;

    public GameObject cloud;
    public List<Shout> shouts = new List<Shout>();

    public Animation animation;

    private string showAnim = "ShowShoutAnim";
    private string hideAnim = "HideShoutAnim";

    /// <summary>
    /// Set once a sequence passes the game-state check and cleared only when the cloud is hidden
    /// again.
    /// </summary>
    private bool _isPlaying;

    public void OnEnable ()
    {
        // Disabling a GameObject stops its coroutines, so a sequence cut off mid-way would leave
        // the flag set; resetting it here lets shouts play again after re-enabling.
        _isPlaying = false;
    }

    public void ShowShout (int index)
    {
        if (_isPlaying)
            return;

        // Only indexes past the end are rejected here; a negative index fails later on list
        // access.
        if (shouts.Count <= index)
            throw new Exception("No shout with such index");

        StartCoroutine(SetShoutActive(index));
        shouts[index].shout.SetActive(true);
    }
    public void ShowShout (ShoutEvent shoutEvent)
    {
        if (_isPlaying)
            return;

        List<Shout> shoutsList = shouts.FindAll(shout => shout.eventName == shoutEvent);

        // Integer Random.Range excludes its upper bound, so three matching entries give 0, 1 or 2.
        // At least one entry must carry the event, since an empty match list has no element 0.
        int randomIndex = UnityEngine.Random.Range(0, shoutsList.Count);
        // The coroutine works on positions in the full list, so the random pick is mapped back to
        // its index there.
        int index = shouts.IndexOf(shoutsList[randomIndex]);
        StartCoroutine(SetShoutActive(index));
    }

    IEnumerator SetShoutActive (int index)
    {
        // No shout appears before the race or after the finish, and the flag stays false so later
        // requests are still accepted.
        if (Game.currentState == Game.gameState.PreRace || Game.currentState == Game.gameState.Finish)
	    {
	        yield break;
	    }
	    
        cloud.gameObject.SetActive(true);
        // StartCoroutine runs this body up to its first yield at once, so the flag is already set
        // when ShowShout returns.
        _isPlaying = true;

        // Deactivate all shouts;
        for (int i = 0; i < shouts.Count; i++)
        {
            shouts[i].shout.SetActive(false);
        }

        // Show shout with index;
        shouts[index].shout.SetActive(true);

        animation.Play(showAnim);

        yield return new WaitForSeconds(delayTime);
        animation.Play(hideAnim);

        yield return new WaitForSeconds(1f);
        cloud.gameObject.SetActive(false);
        _isPlaying = false;
    }
}
