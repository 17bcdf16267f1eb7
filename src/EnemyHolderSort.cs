/*
 * Sort reorders EnemyHolder's children in the hierarchy by name using string.CompareTo, so A_2
 * comes before B_1 and 10 comes before 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyHolderSort : MonoBehaviour {

    public GameObject EnemyHolder;
    private List<GameObject> Enemys = new List<GameObject>();

	public void Sort()
    {
        for (int i = 0; i < EnemyHolder.transform.childCount; i++)
            Enemys.Add(EnemyHolder.transform.GetChild(i).gameObject);

        Enemys.Sort(delegate(GameObject a, GameObject b)
        {
            return a.name.CompareTo(b.name);
        });

        // Each child's sibling index is set to its sorted position.
        for (int i = 0; i < Enemys.Count; i++)
            Enemys[i].transform.SetSiblingIndex(i);   
    }
}
