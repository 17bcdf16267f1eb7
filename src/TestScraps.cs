/*
 * Times PoolScrapsDynamic. Buttons spawn 1, 5, 10 or 20 scraps at spawnPoint, with sprite names
 * chosen at random from a tk2d collection. The real time of each spawn call is shown, along with
 * the largest time so far, in milliseconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


public class TestScraps : MonoBehaviour
{
    public tk2dSprite sprite;

    public Button btn1;
    public Button btn5;
    public Button btn10;
    public Button btn20;

    public Text fps;
    public Text avFps;

    float dt;
    float minDt;

    public Vector3 spawnPoint = Vector3.zero;

    List<tk2dSpriteDefinition> sprites = new List<tk2dSpriteDefinition>();
    bool isFirst = true;

    public void OnEnable()
    {
		PoolScrapsDynamic.Init(100);
        sprites.AddRange(sprite.Collection.spriteDefinitions);

        btn1.onClick.AddListener(() => Spawn(1));
        btn5.onClick.AddListener(() => Spawn(5));
        btn10.onClick.AddListener(() => Spawn(10));
        btn20.onClick.AddListener(() => Spawn(20));

        // This first spawn is the untimed call that isFirst skips.
        Spawn(1);
    }

    string[] GetNames(int count = 1)
    {
        var result = new string[count];

        // Fills the array from the end down; a count of 3 writes indices 2, 1 and 0. The same name
        // can be picked more than once.
        while (count-- > 0)
        {
            result[count] = sprites[UnityEngine.Random.Range(0, sprites.Count)].name;
        }

        return result;
    }

    void Spawn(int count = 1)
    {
        dt = Time.realtimeSinceStartup;

		PoolScrapsDynamic.SpawnScrapsWithForce(spawnPoint, GetNames(count));

        // Returns before dt becomes a duration, so the first call updates no display.
        if (isFirst)
        {
            isFirst = false;
            return;
        }

        dt = Time.realtimeSinceStartup - dt;
        // Keeps the larger of the two values, so this holds the slowest spawn so far.
        minDt = dt > minDt ? dt : minDt;
        
        fps.text = string.Format("{0:F3} ms", (dt * 1000f));
        avFps.text = string.Format("{0:F3} ms", (minDt * 1000f));
    }
}
