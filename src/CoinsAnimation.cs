/*
 * Plays a reward animation. Setup starts a coroutine that takes icons from a pool (or instantiates
 * the prefab), sets each to fly from pointA to pointB, and activates them one by one. Each
 * arriving icon calls OnCoinDestroy, which credits its share of the reward to currency or fuel,
 * refreshes the labels and puts the icon back in the pool. A looping sound starts at the first
 * arrival. When the static flying counter returns to zero, the sound stops and OnAnimationFinished
 * is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CoinsAnimation : MonoBehaviour
{
    /// <summary>
    /// Holds icons returned by OnCoinDestroy. GetFreeCoin takes from the end of this list.
    /// </summary>
    public List<CoinAnimationItem> pool = new List<CoinAnimationItem>();

    public Action OnAnimationFinished;

    public Sprite coinSprite;

    public Sprite fuelSprite;

    public Transform pointA;

    public Transform pointB;

    public GameObject coinPrefab;

    public int coinsq;

    public Text text;

    public Text textFuel;

    private int part;

    private float timeCounter;

    private int countCoints;

    private static AudioAction audioAction;

    private static bool isPlaying;

    private int totalCountOfCoins;

    /// <summary>
    /// These counters are static and shared by all instances, so a Spawn adds its icons to those
    /// still flying.
    /// </summary>
    private static int countOfCoinsFlying;

    private static int countOfCoinsFlyingTotal;

    private void OnDisable()
    {
    }

    private void OnEnable()
    {
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        // Icons still flying are destroyed with the scene and never arrive.
        CoinsAnimation.countOfCoinsFlying = 0;
    }

    /// <summary>
    /// Maps a reward amount to a number of icons: 50→10, 150→15, 250 and 350→25. Any other amount
    /// gets one icon per unit, so 100 spawns 100 icons.
    /// </summary>
    private int GetCoinsCount(int value)
    {
        int result;
        switch (value)
        {
            case 50:
                result = 10;
                break;
            case 150:
                result = 15;
                break;
            case 250:
                result = 25;
                break;
            case 350:
                result = 25;
                break;
            default:
                result = value;
                break;
        }
        return result;
    }

    public void Setup(int coinsGot, bool hidden = false, bool isCoin = true)
    {
        this.countCoints = coinsGot;
        base.StartCoroutine(this.Spawn(coinsGot, this.pointA, hidden, isCoin));
    }

    private IEnumerator Spawn(int coinsGo, Transform startPoint, bool hidden = false, bool isCoin = true)
    {
        // Hidden rewards use a fixed count: 15 coin icons or 5 fuel icons.
        int iconCount = hidden ? ((!isCoin) ? 5 : 15) : this.GetCoinsCount(coinsGo);
        this.totalCountOfCoins = this.countCoints;
        CoinsAnimation.countOfCoinsFlyingTotal = 0;
        List<CoinAnimationItem> cms = new List<CoinAnimationItem>();
        for (int i = 0; i < iconCount; i++)
        {
            CoinAnimationItem freeCoin = this.GetFreeCoin();
            if (hidden)
            {
                freeCoin.GetComponent<Image>().sprite = ((!isCoin) ? this.fuelSprite : this.coinSprite);
            }
            CoinsAnimation.countOfCoinsFlying++;
            cms.Add(freeCoin.GetComponent<CoinAnimationItem>());
            // single is true only for one icon, and size is iconCount/5 (25 icons → 5). The reward
            // amount and the icon count come back to OnCoinDestroy as totalCountOfItems and
            // totalCurrency.
            cms[i].Init(startPoint.position, this.pointB.position, new Action<CoinAnimationItem, int, int, bool>(this.OnCoinDestroy), iconCount == 1, iconCount / 5, this.countCoints, iconCount, isCoin, hidden);
        }
        // The total is taken after the loop from the shared counter, which includes icons of an
        // earlier batch still in flight. The first-arrival check in OnCoinDestroy compares against
        // this full count.
        CoinsAnimation.countOfCoinsFlyingTotal = CoinsAnimation.countOfCoinsFlying;
        // Icons are activated 0.025 s apart, so 25 icons take about 0.6 s to launch. They move
        // only once active.
        for (int j = 0; j < iconCount; j++)
        {
            cms[j].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.025f);
        }
        yield break;
    }

    private CoinAnimationItem GetFreeCoin()
    {
        // Takes the last pooled icon; with an empty pool, a new prefab instance is created.
        if (this.pool.Count > 0)
        {
            CoinAnimationItem coinAnimationItem = this.pool.Last<CoinAnimationItem>();
            this.pool.Remove(coinAnimationItem);
            return coinAnimationItem;
        }
        return UnityEngine.Object.Instantiate<GameObject>(this.coinPrefab).GetComponent<CoinAnimationItem>();
    }

    public void StopMusic()
    {
        if (CoinsAnimation.audioAction != null)
        {
            CoinsAnimation.audioAction.Stop();
        }
        CoinsAnimation.isPlaying = false;
    }

    private void OnCoinDestroy(CoinAnimationItem coin, int totalCountOfItems, int totalCurrency, bool isCoin = true)
    {
        // The counts are equal only before any icon of the current run has arrived, so the sound
        // starts on the first arrival.
        if (CoinsAnimation.countOfCoinsFlying == CoinsAnimation.countOfCoinsFlyingTotal)
        {
            if (CoinsAnimation.audioAction == null || !CoinsAnimation.isPlaying)
            {
                CoinsAnimation.isPlaying = true;
                CoinsAnimation.audioAction = Audio.PlayAction(Audio.Action.OnHiddenScore);
                CoinsAnimation.audioAction.clips[0].loop = true;
                CoinsAnimation.audioAction.InvokeAction();
            }
        }
        CoinsAnimation.countOfCoinsFlying--;
        if (isCoin)
        {
            // Each icon credits the integer share of the reward: 150 over 15 icons gives 10 each.
            Progress.game.currency += totalCountOfItems / totalCurrency;
        }
        else
        {
            // With fewer fuel units than icons the share is 0. In that case one unit is added only
            // at the arrival that brings the counter to 3.
            int share = totalCountOfItems / totalCurrency;
            if (share < 1)
            {
                if (CoinsAnimation.countOfCoinsFlying == 3)
                {
                    GameEnergy.AddFuel(1);
                }
            }
            else
            {
                GameEnergy.AddFuel(totalCountOfItems / totalCurrency);
            }
        }
        if (this.text)
        {
            this.text.text = Progress.game.currency.ToString();
        }
        if (this.textFuel)
        {
            this.textFuel.text = Progress.gameEnergy.energy.ToString();
        }
        // The icon goes back to the pool before the zero check, so a later Setup can reuse it.
        this.pool.Add(coin);
        if (CoinsAnimation.countOfCoinsFlying == 0)
        {
            CoinsAnimation.audioAction.Stop();
            CoinsAnimation.isPlaying = false;
            if (this.OnAnimationFinished != null)
            {
                this.OnAnimationFinished();
            }
            if (isCoin)
            {
                // The last arrival adds what integer division dropped. For example, 40 coins over
                // 15 hidden icons credits 2 each, then 40 − 30 = 10.
                int remainder = totalCountOfItems - totalCountOfItems / totalCurrency * totalCurrency;
                Progress.game.currency += remainder;
                this.text.text = Progress.game.currency.ToString();
            }
        }
    }
}
