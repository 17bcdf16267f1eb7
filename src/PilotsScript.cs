/*
 * Shows one randomly chosen pilot child whose name is a number, and leaves scraps for that pilot
 * when disabled.
 */
using UnityEngine;

public class PilotsScript : MonoBehaviour
{
    int CharacterNum;
    public bool Randomize = true;
    // Use this for initialization
    void OnEnable()
    {
        if (Randomize)
            SetCharacter();
    }

    public void SetCharacter()
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(false);

        bool b = false;
        string st = "";
        GameObject og = null;
        while (!b)
        {
            // The int overload of Random.Range excludes the upper bound, so every child index can
            // come up; children with non-numeric names are rerolled.
            og = transform.GetChild(Random.Range(0, transform.childCount)).gameObject;
            st = og.name;
            b = int.TryParse(st, out CharacterNum);
        }
        if (og)
        {
            og.SetActive(true);
        }
    }

    void OnDisable()
    {
        // A pilot child named 3 spawns scraps under the key Dead_3_1.
        PoolScrapsDynamic.SpawnScrapsWithForce(transform.position, "Dead_" + CharacterNum + "_1");
    }
}
