/*
 * Shows the objects of one color set, chosen by fraction, and hides the rest.
 */
using UnityEngine;
using System;

public class EnemyColorChanger : MonoBehaviour {

    public ColorSet[] colorSets;
    /// <summary>
    /// Index into colorSets counted from 1. With 0, every listed object is hidden.
    /// </summary>
    public int fraction;


    [Serializable]
    public class ColorSet
    {
        public string name;
        public GameObject[] gameObjects;
    }


    public void OnEnable()
    {
    }


    public void ChangeColors()
    {
        for (int i = 0; i < colorSets.Length; i++)
        {
            bool enabled = fraction - 1 == i;

            for (int j = 0; j < colorSets[i].gameObjects.Length; j++)
            {
                bool isChangable = false;
                // An object listed in both a hidden set and the chosen set stays active. For
                // example, with fraction 2, an object in sets 0 and 1 is kept on while set 0 is
                // processed.
                if (fraction > 0)
                {
                    for (int t = 0; t < colorSets[fraction - 1].gameObjects.Length; t++)
                    {
                        if (colorSets[fraction - 1].gameObjects[t] == colorSets[i].gameObjects[j])
                        {
                            isChangable = true;
                            break;
                        }
                    }
                }
                colorSets[i].gameObjects[j].SetActive(enabled ? enabled : isChangable);
            }
        }
    }
}
