/*
 * Marks one level on the map. It shows only the icons whose type name matches currentLevelName,
 * and shows a checkpoint dot when that level's gameLevels flag is set. It plays a focus show or
 * hide animation, with _isActive recording which was last chosen. OnEnable applies the type and
 * clears _isActive; one frame later, Start sets focus from whether this is the active level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapObjectContainer : MonoBehaviour
{
    public string currentLevelName;

    [System.Serializable]
    public class MapTypes
    {
        public string name;
        public GameObject[] icos;

    }

    public GameObject checkPointDot;

    public List<MapTypes> types = new List<MapTypes>();

    public Animation focusAnim;

    static string FOCUS_SHOW = "focus_show";
    static string FOCUS_HIDE = "focus_hide";
    private bool _isActive;


    void OnEnable()
    {
        _isActive = false;
        SetType(currentLevelName);
    }

    IEnumerator Start()
    {
        {
            yield return 0;
        }
        _isActive = Progress.game.activeLevel == currentLevelName;
        focusAnim.Play(!_isActive ? FOCUS_HIDE : FOCUS_SHOW);
    }

    public void Off()
    {
        _isActive = false;
        // Overwrites the false set just above with whether this level is the active one.
        _isActive = Progress.game.activeLevel == currentLevelName;
        
        checkPointDot.SetActive(false);
        focusAnim.Play(!_isActive ? FOCUS_HIDE : FOCUS_SHOW);

        // The dot is hidden first, then set again from the level's completion flag.
        checkPointDot.SetActive(Progress.game.gameLevels[currentLevelName]);
    }

    public void SetType(string type)
    {
        currentLevelName = type;

        foreach (var t in types)
        {
            var isActive = t.name == type;

            foreach (var item in t.icos)
            {
                item.SetActive(isActive);
            }
        }

        checkPointDot.SetActive(Progress.game.gameLevels[currentLevelName]);
    }

    public void SetFocus(bool show = true)
    {
        // An animation plays only when the requested state differs from _isActive, so repeated
        // calls with the same value play nothing.
        if (!_isActive && show != false)
        {
            focusAnim.Play(FOCUS_SHOW);
            _isActive = true;
        }
        else if (_isActive && !show)
        {
            focusAnim.Play(FOCUS_HIDE);
            _isActive = false;
        }
    }
}
