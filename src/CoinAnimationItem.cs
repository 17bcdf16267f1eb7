/*
 * Moves one pooled icon in two phases, each Update: first a burst outward along a random direction
 * whose speed decays, then a flight toward a finish point that speeds up. Init must run before the
 * object is activated, because it sets the position, speed and direction. On arrival the icon
 * deactivates itself and reports its stored counts through the callback.
 */
using System;
using UnityEngine;

public class CoinAnimationItem : MonoBehaviour
{
    private float angle;

    private float speed;

    private Vector3 _finishPoint;

    private Vector3 _StartPoint;

    private int part;

    private float px;

    private float py;

    private bool _isHidden;

    private Action<CoinAnimationItem, int, int, bool> deathCallback;

    private bool single;

    private int totalCountOfCoins;

    private int totalCountOfCoinItems;

    private bool isCoin;

    private float timeCounter;

    /// <summary>
    /// Speed scale. Init sets it to 4 for hidden icons and 100 otherwise. It multiplies the start
    /// speed, the speed change per frame and the floor of the first phase.
    /// </summary>
    private float k = 100f;

    private float totalTime = 2.5f;
        
    public void Init(Vector3 startPoint, Vector3 finishPoint, Action<CoinAnimationItem, int, int, bool> callback, bool _single, int size, int countOfCoinItems, int countOfCoins, bool _isCoin = true, bool hidden = false)
    {
        this.totalCountOfCoins = countOfCoins;
        this.totalCountOfCoinItems = countOfCoinItems;
        this.isCoin = _isCoin;
        this._isHidden = hidden;
        this.k = this._isHidden ? 4 : 100;
        base.transform.position = startPoint;
        this.single = _single;
        this.deathCallback = callback;
        this.timeCounter = 0f;
        // Hidden icons aim 0.5 to the right of the given finish point.
        this._finishPoint = (this._isHidden ? (finishPoint + new Vector3(0.5f, 0f, 0f)) : finishPoint);
        this.part = 0;
        // The direction is spread evenly over a full turn, starting at -π.
        this.angle = -3.14159274f + UnityEngine.Random.Range(0f, 6.28318548f);
        // Larger batches start faster. With size 5 and k 100, the start speed is drawn from 412.5
        // to 512.5.
        this.speed = UnityEngine.Random.Range((1f + size / 1.6f) * this.k, (2f + size / 1.6f) * this.k);
        this.px = Mathf.Cos(this.angle);
        this.py = Mathf.Sin(this.angle);
    }

    private void Update()
    {
        this.timeCounter += Time.deltaTime;
        // Phase 0 lasts 0.69 s of active time. A lone icon (single) skips it on its first frame.
        if ((this.part == 0 && this.timeCounter > 0.69f) || this.single)
        {
            this.part = 1;
        }
        if (this.part == 0)
        {
            this.FirstPart();
        }
        else
        {
            if (this.part == 1)
            {
                this.SecondPart();
            }
        }
    }

    public void FirstPart()
    {
        // Speed changes are applied once per frame, not scaled by deltaTime. The clamp divides by
        // 1.3 but never lets speed fall under 0.1·k. For example, 412.5 becomes (412.5−20)/1.3 ≈
        // 301.9, and after a few frames the speed settles at 10.
        this.speed -= 0.2f * this.k;
        this.speed = Mathf.Clamp(this.speed / 1.3f, 0.1f * this.k, this.speed);
        base.transform.Translate(new Vector3(this.speed * this.px * Time.deltaTime, this.speed * this.py * Time.deltaTime));
    }

    private void SecondPart()
    {
        this.speed += 0.2f * this.k;
        // The direction is recomputed every frame from the current position, so the icon bends
        // toward the target while its speed grows by 0.2·k per frame.
        Vector3 vector = this._finishPoint - base.transform.position;
        float direction = Mathf.Atan2(vector.y, vector.x);
        base.transform.Translate(new Vector3(Mathf.Cos(direction) * this.speed * Time.deltaTime, Mathf.Sin(direction) * this.speed * Time.deltaTime));
        // For hidden icons the distance ignores z; otherwise the full 3D distance is used. The
        // arrival thresholds are 0.5 and 20.
        float distance = this._isHidden ? Mathf.Sqrt(vector.x * vector.x + vector.y * vector.y) : vector.magnitude;
        float arrivalDistance = this._isHidden ? 0.5f : 20f;
        if (distance < arrivalDistance)
        {
            // Deactivating first stops Update before the callback returns the icon to the pool.
            base.gameObject.SetActive(false);
            this.deathCallback(this, this.totalCountOfCoinItems, this.totalCountOfCoins, this.isCoin);
        }
    }
}
