/*
 * Keeps one tutorial object alive across scene loads while the race tutorial is unfinished. It
 * hooks jump and fire button events, hides each hint on its first press and sets timeScale back to
 * 1. The static entry points do nothing or return false when no instance exists.
 */
using UnityEngine;
using System;

public class TutorialLogic : MonoBehaviour 
{
    private static TutorialLogic instance;
    private IGUIControllsMessenger p_guiMessanger;
 
    /// <summary>
    /// Found on first use and cached; throws if no messenger exists in the scene.
    /// </summary>
    private IGUIControllsMessenger guiMessenger
    {
        get 
        {
            if (p_guiMessanger == null)
            {
                p_guiMessanger = FindObjectOfType<IGUIControllsMessenger>();
                if (p_guiMessanger == null)
                {
                    throw new Exception("Can't find IGUIControllsMessenger for tutorial!");
                }
            }
            return p_guiMessanger;
        }
    }
    public static bool InitTutorial()
    {
		if (Progress.tutorial.isRaceShown==true)
        {
            return false;
        }
        if (instance == null)
        {
            GameObject go = new GameObject("_tutorial");
		    instance = go.AddComponent<TutorialLogic>();
			DontDestroyOnLoad (go);
        }
        // Returns true whenever the object exists here; it returns false only through the early
        // race-shown check.
        return instance ? true : false;
    }

    public static void Reset()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
        // Replaces any existing tutorial object with a fresh one, unless the race tutorial is
        // already marked shown.
        InitTutorial();
    }

    public static bool OnMenuPlayClick()
    {
        if (instance == null || Progress.tutorial.isRaceShown==true)
        {
            return false;
        }
		Progress.statistics.days++;
        Game.LoadLevel(Game.Scene.Trip);
        return true;
    }

    public static void OnGameTutorialStarted()
    {
        if (instance == null)
        {
            return;
        }
        instance.guiMessenger.OnJumpButtonClicked += new Action(instance.OnJumpClicked);
        instance.guiMessenger.OnFireButtonClicked += new Action(instance.OnShootClicked);
        TutorialGUI.TutorialJump(true);
        TutorialGUI.TutorialShoot(true);
    }

    private void OnJumpClicked()
    {
        // A new delegate to the same method on the same object compares equal, so this removes the
        // handler and it runs only on the first jump.
        instance.guiMessenger.OnJumpButtonClicked -= new Action(instance.OnJumpClicked);
        TutorialGUI.TutorialJump(false);
        Time.timeScale = 1f;
    }

    private void OnShootClicked()
    {
        TutorialGUI.TutorialShoot(false);
        instance.guiMessenger.OnFireButtonClicked -= new Action(instance.OnShootClicked);

        Time.timeScale = 1f;
    }
}
