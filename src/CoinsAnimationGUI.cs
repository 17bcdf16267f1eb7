/*
 * Plays a reward animation: pooled sprites burst from one point, drift, then home in on a target,
 * and each credits a share of the reward when it arrives. CoinsAnimationGUI.Setup starts a
 * coroutine that takes sprites from the coin or fuel pool, initialises them and activates one per
 * frame. Each CoinAnimationItemGUI moves itself in Update. Once within range of the target it
 * hides and calls OnCoinDestroy, which credits its share, pulses the ShakingCoins display and
 * returns it to its pool. A static in-flight counter decides when the looping sound starts and
 * stops and when the finish callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CoinAnimationItemGUI : MonoBehaviour {
    
    private float angle, speed;
    private Vector3 _finishPoint, _StartPoint;
    private int part;
    private float px, py;
    private bool _isHidden, single;
    private Action<CoinAnimationItemGUI, int, int, bool> deathCallback;
    private int totalCountOfCoins, totalCountOfCoinItems;

    private bool isCoin, _isDoubleSpeed;
    private float timeCounter;
    /// <summary>
    /// Scales every speed and acceleration; with k = 100 a step of 0.2 * k is 20 units per frame.
    /// </summary>
    private float k = 100;
    private Vector3 vec1, vec2;
    private float totalTime = 2.5f;

    public void Init(Vector3 startPoint, Vector3 finishPoint, Action<CoinAnimationItemGUI, int, int, bool> callback,
        bool _single, int size, int countOfCoinItems, int countOfCoins, bool isCoin, bool _doubleSpeed = false)
    {
        _isDoubleSpeed = _doubleSpeed;
        this.isCoin = isCoin;
        totalCountOfCoins = countOfCoins;
        totalCountOfCoinItems = countOfCoinItems;
        k = _isHidden ? 4 : 100;
        transform.position = startPoint;
        single = _single;
        deathCallback = callback;
        timeCounter = 0;
        _finishPoint = _isHidden
            ? finishPoint + new Vector3(0.5f, 0, 0)
            : finishPoint;
        part = 0;
        // Random launch direction over the full circle, kept as the unit vector px, py for
        // FirstPart.
        angle = -Mathf.PI + Random.Range(0, Mathf.PI * 2);
        // Bigger batches launch faster: size is sprite count / 5, so 20 sprites give size 4 and a
        // range of 350 to 450, then times 3 (1050 to 1350), or times 4.5 with double speed.
        speed = Random.Range((1f + size / 1.6f) * k, (2f + size / 1.6f) * k) * 
            (_doubleSpeed? 4.5f: 3);
        px = Mathf.Cos(angle);
        py = Mathf.Sin(angle);
    }

    void Update() {
        // The phase timer runs on unscaled time at double rate, so the burst lasts about 0.345
        // real seconds; a single sprite skips straight to homing.
        timeCounter += Time.unscaledDeltaTime*2;
        if ((part == 0 && timeCounter > 0.69f) || single) part = 1;
        if (part == 0) FirstPart(); else
        if (part == 1) SecondPart();
    }

    public void FirstPart() {
        
        speed -= 0.2f * k;
        // Speed drops every frame (minus 20, then divided by 1.3) but never below 0.1 * k, so the
        // sprite slows yet keeps drifting; e.g. 1200 becomes about 908.
        speed = Mathf.Clamp(speed / 1.3f, 0.1f * k, speed);
        vec1 = transform.position;
        transform.position = new Vector3(vec1.x + speed * px * Time.deltaTime,
            vec1.y + speed * py * Time.deltaTime);
    }

    private void SecondPart() {
        
        // Homing speed grows by 20 per frame (30 with double speed) with no cap, so even far
        // targets are reached quickly.
        speed += 0.2f * k * (_isDoubleSpeed? 1.5f : 1f);
        // The heading is recomputed every frame toward the finish point, so the path curves in
        // from wherever the burst ended.
        Vector3 v = _finishPoint - transform.position;
        float a = Mathf.Atan2(v.y, v.x);
        float angle = a;
        float px = Mathf.Cos(angle);
        float py = Mathf.Sin(angle);
        vec2 = transform.position;
        transform.position = new Vector3(vec2.x + px * speed * Time.deltaTime,
            vec2.y + py*speed * Time.deltaTime);

        // Distance is taken from the position before this frame's step; within 20 units the sprite
        // is disabled before the callback returns it to its pool.
        float dist = _isHidden ? Mathf.Sqrt(v.x * v.x + v.y * v.y) : v.magnitude;
        float d = _isHidden ? 0.5f : 20f;
        if (dist < d) {
            gameObject.SetActive(false);
            deathCallback(this, totalCountOfCoinItems, totalCountOfCoins, isCoin);
        }
    }
}

public class CoinsAnimationGUI : MonoBehaviour
{
    public List<CoinAnimationItemGUI> coins = new List<CoinAnimationItemGUI>();
    public List<CoinAnimationItemGUI> fuel = new List<CoinAnimationItemGUI>();
    public Transform pointA, pointB;
    public GameObject coinPrefab;
    public Text text, textFuel;
    public bool shake = true;
    private int part;
    private float timeCounter;
    private int countCoints;
    private static AudioAction audioAction;
    private static bool isPlaying;

    /// <summary>
    /// Sprites per reward amount: 20 for the listed round amounts, 25 for 250 or 2500, 35 for 7000,
    /// 10 for 10, otherwise 15.
    /// </summary>
    private int GetCoinsCount(int value)
    {
        switch (value) {
            case 100: return 20;
            case 200: return 20;
            case 300: return 20;
            case 400: return 20;
            case 500: return 20;
            case 1000: return 20;
            case 2500:
            case 250: return 25;
            case 7000: return 35;
            case 10: return 10;
        }
        return 15;
    }

    public void Setup(int coinsGot, bool isCoin = true, Action OnAnimFinished = null, bool doubleSpeed = false)
    {
        _doubleSpeed = doubleSpeed;
        _OnAnimFinished = OnAnimFinished;
        countCoints = coinsGot;
        StartCoroutine(Spawn(coinsGot, pointA, isCoin));
    }

    private void OnDestroy()
    {
        // Sprites still flying are destroyed with this object and never arrive.
        countOfCoinsFlying = 0;
    }

    IEnumerator Spawn(int coinsGo, Transform startPoint, bool isCoin = true)
    {
        int cGo = GetCoinsCount(coinsGo);
        totalCountOfCoins = countCoints;
        countOfCoinsFlyingTotal = 0;
        List<CoinAnimationItemGUI> coinss = new List<CoinAnimationItemGUI>();
        for (int i = 0; i < cGo; i++)
        {
            CoinAnimationItemGUI c = GetFreeCoin(isCoin);
            // The counter is static and shared by every instance, so overlapping animations add to
            // the same count.
            countOfCoinsFlying++;
            coinss.Add(c);
            // Each sprite carries the reward amount and the sprite count; on arrival it credits
            // amount / count by integer division, e.g. 250 over 25 sprites credits 10 each.
            coinss[i].Init(startPoint.position, 
                pointB.position, OnCoinDestroy, cGo == 1, cGo / 5, countCoints, cGo, isCoin, _doubleSpeed);
        }
        // Recorded after all sprites are taken, so OnCoinDestroy can recognise the first arrival
        // as counter equal to total.
        countOfCoinsFlyingTotal = countOfCoinsFlying;
        for (int i = 0; i < cGo; i++)
        {
            // One activation per frame staggers the burst.
            coinss[i].gameObject.SetActive(true);
            yield return null;
        }
    }

    private CoinAnimationItemGUI GetFreeCoin(bool isCoin)
    {
        CoinAnimationItemGUI c;
        if (isCoin)
        {
            // Last throws on an empty pool, so each pool must hold at least as many sprites as
            // GetCoinsCount can return (35).
            c = coins.Last();
            coins.Remove(c);
            return c;
        }
        c = fuel.Last();
        fuel.Remove(c);
        return c;
    }

    private void OnCoinDestroy(CoinAnimationItemGUI coin, int totalCountOfItems, int totalCurrency, bool isCoin = true)
    {
        if (countOfCoinsFlying == countOfCoinsFlyingTotal)
        {
            // The first arrival starts a looping sound, unless one is already playing from any
            // instance.
            if (audioAction == null || !isPlaying)
            {
                isPlaying = true;
                audioAction = Audio.PlayAction(Audio.Action.OnHiddenScore);
                audioAction.clips[0].loop = true;

                audioAction.InvokeAction();
            }
        }
        countOfCoinsFlying--;
        if (shake)
        {
            ShakingCoins s = FindObjectOfType<ShakingCoins>();
            if (s) s.Shaking();
        }
        if (isCoin)
        {
            // Without shaking the share goes to the race collection; with shaking, the label's
            // text is parsed as an integer and increased, so it must hold a plain number.
            if (!shake) RaceLogic.Collect(CollectibleItem.Type.EnemyCoins, totalCountOfItems / totalCurrency);
            else
            {
                int before = int.Parse(text.text);
                before += totalCountOfItems/totalCurrency;
                text.text = before.ToString();
            }
        }
        else
        {
            Progress.gameEnergy.energy += totalCountOfItems / totalCurrency;
        }

        if (isCoin) coins.Add(coin); else fuel.Add(coin);
        
        // The last arrival stops the loop, clears the shared flag and runs the finish callback if
        // one was given.
        if (countOfCoinsFlying == 0)
        {
            audioAction.Stop();
            isPlaying = false;
            if (_OnAnimFinished != null)
            {
                _OnAnimFinished();
            }
        }
    }
    #region Animation Variables
    private Action _OnAnimFinished;
    private bool _doubleSpeed;
    private int totalCountOfCoins;

    #endregion

    static CoinsAnimationGUI()
    {
    }
    public static int countOfCoinsFlying;
    private static int countOfCoinsFlyingTotal;
}
