/*
 * Lines scenes up horizontally so that each scene's left marker meets the previous scene's right
 * marker. The arrays are parallel, so scenes[i], backgrounds[i], markersLeft[i] and
 * markersRight[i] belong together. The snap runs one frame after the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InterfacesSnapper : MonoBehaviour
{
    public Transform[] markersLeft,
        markersRight,
        scenes,
        backgrounds;

    public void OnEnable()
    {
        StartSnappingItems();
    }

    public void StartSnappingItems()
    {
        StartCoroutine(SnapItems());
    }

    public  void Snap()
    {

        // Goes left to right, so each scene is placed against a neighbour that has already moved;
        // the last scene's right marker and the first scene's left marker are never read.
        for (int i = 0; i < scenes.Length-1; i++)
        {
            int index1 = i, index2 = i + 1;

            // Only the marker offset is scaled by the background's x scale. For example, scene 10,
            // background 2, marker 3 and scale 2 give 10 + 2 + 3 × 2 = 18.
            float x1 = scenes[index2].localPosition.x + backgrounds[index2].localPosition.x + markersLeft[index2].localPosition.x * backgrounds[index2].localScale.x;
            float x2 = scenes[index1].localPosition.x + backgrounds[index1].localPosition.x + markersRight[index1].localPosition.x * backgrounds[index1].localScale.x;

            float diff = x1 - x2;

            // Subtracting the gap moves scene index2 so that x1 equals x2; its y and z are
            // unchanged.
            scenes[index2].localPosition -= new Vector3(diff, 0);
        }

    }

    IEnumerator SnapItems()
    {
        yield return 0;

        Snap();
    }



    
}
