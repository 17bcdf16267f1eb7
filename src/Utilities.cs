using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utilities
{
    /// <summary>
    /// Waits in real time, so it goes on while the game is paused with timeScale 0.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        var end = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    public static void RunActor(Animation animation)
    {
        animation.Play();
    }

    /// <summary>
    /// Plays each animation, first switching its object on when asked.
    /// </summary>
    public static void RunActor(List<Animation> animations, bool activate)
    {
        foreach (var animation in animations)
        {
            if (activate)
                animation.gameObject.SetActive(true);
            RunActor(animation);
        }
    }
}
