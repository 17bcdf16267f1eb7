/*
 * Times RocketsPool. Each button press fetches a rocket of a random type, puts it at the origin,
 * activates it and launches it at target. The code measures the real time of the whole step and
 * shows the latest and slowest times in milliseconds, with the slowest type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class TestRocketPool : MonoBehaviour
{
    public RocketsPool pool;
    public Transform target;
    public Button btnSpawn;
	public Text fps;
	public Text avFps;

    float dt;
    float maxDt;

    List<string> names = new List<string>();

    string maxName = string.Empty;
    bool isFirst = true;

    void OnEnable()
    {
        pool.Init();

		for (int i = 0; i < pool.transform.childCount; i++)
        {
            // Rocket types come from the pool's child names with the Storage_ prefix removed; for
            // example, Storage_X gives X.
            names.Add(pool.transform.GetChild(i).name.Replace("Storage_", string.Empty));   
        }

        btnSpawn.onClick.AddListener(SpawnRocket);
    }

    void SpawnRocket()
    {
        dt = Time.realtimeSinceStartup;

		string type = names[UnityEngine.Random.Range(0, names.Count)];
        IItemBase item = pool.GetRocket(type);

        if (item == null)
        {
            throw new Exception("Item " + type + " is null");
        }
        
        item.transform.position = Vector3.zero;
        item.transform.gameObject.SetActive(true);

        item.Go(target);

        dt = Time.realtimeSinceStartup - dt;

		// The first spawn is left out of the results, so setup cost does not become the maximum.
		if (isFirst)
		{
			isFirst = false;
			return;
		}

        if (dt > maxDt)
        {
            maxDt = dt;
            maxName = type;
        }

		fps.text = string.Format("{0:F3} ms", (dt * 1000f));
        avFps.text = string.Format("{0:F3} ms\t{1}", (maxDt * 1000f), maxName);
    }
}
