/*
 * Switches a car's visible outfit and weapon by toggling groups of objects, and poses a skin
 * animation at a given point. Suit and gun selections are one-based indexes into suitSets and
 * gunsSets, where 0 shows no set. Init fills any selection still at -1 from Progress.Player and
 * finds the Animation that ChangeProgres needs.
 */
using UnityEngine;
using UnityEngine.Events;

public class Car2DAnimatorSkiner : MonoBehaviour
{
    [System.Serializable]
    public class SuitSet
    {
        public string name;
        public GameObject[] gameObjects;
        public GameObject lightUp;
    }

    public SuitSet[] suitSets;
    public SuitSet[] gunsSets;

    public int activeSuit = -1;
    public int activeGun = -1;

    private Animation SkinChanging;

    bool _isInited = false;
    // Use this for initialization
    public void Init()
    {
        // Later calls return at once, so Progress values are read only on the first call.
        if (_isInited)
            return;

        _isInited = true;

        if (activeSuit == -1)
        {
            //активируем текущий костюм
            activeSuit = Progress.Player.activeSuit;
        }

        if (activeGun == -1)
        {
            activeGun = Progress.Player.activeGun;
        }

        // The first Animation component on this object or its children; ChangeProgres drives it.
        SkinChanging = gameObject.GetComponentInChildren<Animation>();
    }

    public void ChangeSuit(int index)
    {
        activeSuit = index;
        ChangeSuit();
    }

    public void ChangeSuit(string type)
    {
        // The stored index is one past the array position. An unmatched name leaves 0, which hides
        // every set, and with duplicate names the last match wins.
        int temp = 0;
        for (int ii = 0; ii < suitSets.Length; ii++)
        {
            if (suitSets[ii].name == type)
            {
                temp = ii + 1;
            }
        }
        activeSuit = temp;
        ChangeSuit();
    }

    /// <summary>
    /// Turns on every object of the active set and turns off the others, except objects also listed
    /// in the active set, which stay on while their other set is visited. Example: activeSuit 2
    /// shows suitSets[1], and an object listed in both suitSets[0] and suitSets[1] stays on while
    /// set 0 is processed.
    /// </summary>
    public void ChangeSuit()
    {
        for (int ii = 0; ii < suitSets.Length; ii++)
        {
            var cur_act = false;
            if (activeSuit - 1 == ii)
                cur_act = true;

            if (suitSets[ii] == null)
                continue;

            for (int i = 0; i < suitSets[ii].gameObjects.Length; i++)
            {
                var saveActive = false;

                if (suitSets[ii].gameObjects[i] == null)
                    continue;

                // With activeSuit 0 no set is active, so every object is turned off.
                if (activeSuit > 0)
                {
                    for (int saveIndex = 0; saveIndex < suitSets[activeSuit - 1].gameObjects.Length; saveIndex++)
                    {
                        if (suitSets[activeSuit - 1].gameObjects[saveIndex] == null)
                            continue;

                        if (suitSets[activeSuit - 1].gameObjects[saveIndex] == suitSets[ii].gameObjects[i])
                        {
                            saveActive = true;
                            break;
                        }
                    }
                }

                suitSets[ii].gameObjects[i].SetActive(cur_act ? true : saveActive);
            }

        }
    }

    public void ChangeGun(string type, bool isDescription = false)
    {
        int temp = 0;
        for (int ii = 0; ii < gunsSets.Length; ii++)
        {
            if (gunsSets[ii].name == type)
            {
                temp = ii + 1;
            }
        }
        activeGun = temp;
        ChangeGun(isDescription);
    }

    public void ChangeGun(int index)
    {
        activeGun = index;
        ChangeGun(false);
    }

    /// <summary>
    /// Applies the same show-and-hide rule as ChangeSuit to gunsSets.
    /// </summary>
    public void ChangeGun(bool isDescription = false)
    {
        for (int ii = 0; ii < gunsSets.Length; ii++)
        {
            var cur_act = false;

            if (activeGun - 1 == ii)
                cur_act = true;

            if (gunsSets[ii] == null)
                continue;

            for (int i = 0; i < gunsSets[ii].gameObjects.Length; i++)
            {
                var saveActive = false;

                if (gunsSets[ii].gameObjects[i] == null)
                    continue;

                if (activeGun > 0)
                {
                    for (int saveIndex = 0; saveIndex < gunsSets[activeGun - 1].gameObjects.Length; saveIndex++)
                    {
                        if (gunsSets[activeGun - 1].gameObjects[saveIndex] == null)
                            continue;

                        if (gunsSets[activeGun - 1].gameObjects[saveIndex] == gunsSets[ii].gameObjects[i])
                        {
                            saveActive = true;
                            break;
                        }
                    }
                }

                gunsSets[ii].gameObjects[i].SetActive(cur_act ? true : saveActive);

                // Each set's highlight object, in active and inactive sets alike, is set to
                // isDescription once per non-null object in that set.
                if (gunsSets[ii].lightUp != null)
                {
                    gunsSets[ii].lightUp.SetActive(isDescription);
                }
            }
        }
    }

    //изменение состояния анимации
    public void ChangeProgres(int _progress, string animation, string boolname = null)
    {
        // Setting the time, then playing, sampling and stopping, poses the model at _progress
        // seconds into the clip without leaving it playing; any exception raised here is
        // discarded.
        try
        {
            SkinChanging[animation].time = _progress;
            SkinChanging.Play(animation);
            SkinChanging.Sample();
            SkinChanging.Stop(animation);

            // An optional second clip then plays from its start at normal speed.
            if (boolname != null)
            {
                SkinChanging[boolname].speed = 1;
                SkinChanging[boolname].time = 0;
                SkinChanging.Play(boolname);
            }
        }
        catch (System.Exception)
        { }
    }


}
