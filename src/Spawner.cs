/*
 * Every two seconds it clones rocketPrefab at the player's position, shifted by a random x and
 * raised by heightOffset, and activates the clone.
 */
using UnityEngine;

public class Spawner : MonoBehaviour 
{
    public GameObject rocketPrefab;
    public Transform player;
    public float heightOffset;
     private float counter = 0f;

    void OnEnable()
    {

    }

	// Update is called once per frame
	void Update () 
    {
        counter +=Time.deltaTime;
        if (counter > 2)
        {
            counter = 0;
            SpawnRocket();
        }
	}

    void SpawnRocket()
    {
        // The integer Range excludes 50, so the x offset runs from -50 to 49.
        Vector3 spawnOffset = new Vector3(Random.Range(-50, 50), heightOffset);
        GameObject rocket = Instantiate(rocketPrefab, player.position + spawnOffset, Quaternion.identity) as GameObject;
        rocket.SetActive(true);
    }
}
