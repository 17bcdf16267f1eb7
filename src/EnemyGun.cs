/*
 * Enemy turret logic. A coroutine looks every second for a Player or Car collider within Radius
 * and keeps it as Target. After firstDelay, Update mirrors the gun toward the aim direction,
 * rotates it toward Target and fires pooled rockets. Rocket settings go to RocketsPool in Init and
 * rockets are fetched by bullet.name, so both use the same key. When ammo runs out, Aim starts a
 * reload, and Update runs Reload instead of aiming until it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyGun : MonoBehaviour
{
    //========================================
    public int Ammo = 10;
    public float Frequency;
    public float ReloadTime = 3;
    public float FlyTime = 3;
    public float BulletSpeed = 25;
    public float Damage;
    public float ExplosionForce;
    public float ExplosionRadius;
    public float Radius;
    public Transform shootPoint;
    public GameObject bullet;
    public float BulletAngular;

    public Vector2 startImpuls = Vector2.zero;
    //========================================
    //shoot script variables
    public float firstDelay;
    bool firstDelayDone = false;
    float firstDelayTime = 0;
    float angle = -100;
    Vector3 dir = new Vector3(1, 0, 0);
    Transform Target;
    int CurrentAmmo;
    float CurrentReload;
    public float AngularSpeed = 5;
    float ForvardAngle = 180;
    float BackAngle = 180;
    public bool isTurn = true;
    Vector3 targetLeft = Vector3.left;

    string enemyName;


    float time;
    IItemBase go;


    Vector3 forvard;
    Vector3 rear;

    private bool _gunCanShoot = true;
    float delay;


    //količica zvuka za ispaljenje metka
    public Audio.Action ShootSound;

    //==================================


    void Start()
    {
        // The two scale variants differ only in the sign of y; Turn swaps between them to mirror
        // the gun vertically when it aims left.
        forvard = new Vector3(this.transform.localScale.x, Mathf.Abs(this.transform.localScale.y), this.transform.localScale.z);
        rear = new Vector3(this.transform.localScale.x, -Mathf.Abs(this.transform.localScale.y), this.transform.localScale.z);

        Init();
    }

    public void Init()
    {
        enemyName = gameObject.GetComponentInParent<EnemyController>().gameObject.name;

        //RocketPool inicjalizacija
        RocketsPool.instance.Init(FlyTime, BulletAngular, BulletSpeed, Damage, ExplosionForce, ExplosionRadius, bullet.name);

        _gunCanShoot = true;
    }

    public delegate void DelayDelegate(float num);
    public static event DelayDelegate DelayEvent;

    /// <summary>
    /// Runs on every enable: it refills ammo, restarts the first-delay wait and starts a fresh
    /// target-scan coroutine.
    /// </summary>
    void OnEnable()
    {
        CurrentAmmo = Ammo;
        this.firstDelayTime = 0;
        this.firstDelayDone = false;
        StartCoroutine(CheckTarget());
    }

    public void EnableThisGun(bool enable)
    {
        _gunCanShoot = enable;
    }

    //UPDATE FUNCTION
    void Update()
    {
        if(RaceLogic.instance.RaceIsFinished)
            return;

        //if gun is disabled
        if(!_gunCanShoot) return;

        //shoot script
        if (!firstDelayDone)
        {
            firstDelayTime += Time.deltaTime;
            if (firstDelayTime >= firstDelay)
            {
                firstDelayDone = true;
            }
            return;
        }
        // This timestamp lets DelayEvent receive the real time spent in Turn and Aim this frame.
        delay = Time.realtimeSinceStartup;
        if (CurrentReload > 0)
        {
            //if gun is reloading
            Reload();
            return;
        }
        // Mathf.Sign returns 1 for zero, so a straight-up or straight-down direction counts as
        // facing right.
        if (isTurn) Turn(Mathf.Sign(dir.x));
        Aim();
        //event delay
        if (DelayEvent != null) DelayEvent(Time.realtimeSinceStartup - delay);
    }

    private int _layerCast = -1;
    int layerCast
    {
        get
        {
            if (_layerCast == -1)
            {
                // The mask is built once and cached, with -1 marking it unset; for example, layers
                // 8 and 9 give 256 | 512 = 768.
                _layerCast = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Car");
            }
            return _layerCast;
        }
    }

    Collider2D[] hitCollider = new Collider2D[1];

    IEnumerator CheckTarget()
    {
        while (this.enabled)
        {
            // The one-slot buffer keeps only the first collider found, so with several players in
            // range the query order decides the target.
            var count = Physics2D.OverlapCircleNonAlloc(transform.position, Radius, hitCollider, layerCast);
            if (count > 0)
            {
                Target = hitCollider[0].transform;
            }

            // Target is dropped once it leaves Radius or is deactivated; because this runs once a
            // second, a stale target can linger for up to a second.
            if ((Target != null && Mathf.Abs((Target.transform.position - transform.position).magnitude) > Radius) ||
                (Target != null && Target.gameObject.activeSelf == false))
            {
                Target = null;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    float t;

    void Aim()
    {
        if (Target != null)
        {
            dir = Target.position - transform.position;
            if (CurrentAmmo > 0)
            {
                Shoot();
            }
            else if (CurrentReload <= 0)
            {
                // Starting the countdown here makes Update call Reload instead of Aim until the
                // countdown reaches zero.
                CurrentReload = ReloadTime;
            }
        }
        else
        {
            dir = targetLeft;
        }
        t += Time.deltaTime;
        // The target angle is refreshed only every 0.2 s, so the barrel chases a slightly stale
        // heading.
        if (t > 0.2f)
        {
            angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            t = 0;
        }
        // Angles within ±90° are clamped to half of ForvardAngle, and rear angles keep a magnitude
        // of at least 180 − BackAngle/2. With ForvardAngle 40, an angle of 30 becomes 20; with the
        // defaults of 180 nothing is clamped, so the initial −100 stays −100.
        transform.rotation = Quaternion.Slerp(transform.rotation,
             Quaternion.AngleAxis(((angle < 90 && angle > -90) ? Mathf.Clamp(angle, -ForvardAngle / 2, ForvardAngle / 2) : Mathf.Sign(angle) * Mathf.Clamp(Mathf.Abs(angle), 180 - BackAngle / 2, 180)), Vector3.forward), Time.deltaTime * AngularSpeed);
    }
    void Turn(float _dir)
    {
        if (_dir > 0)
        {
            this.transform.localScale = forvard;
        }
        else
        {
            this.transform.localScale = rear;
        }
    }
    public void Shoot()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            return;
        }
        go = RocketsPool.instance.GetRocket(bullet.name);

        // With no free rocket or no shoot point, nothing fires and no ammo is spent; the cooldown
        // stays expired, so it tries again next frame.
        if (go == null || shootPoint == null)
            return;

        //set rocket position
        go.transform.position = shootPoint.transform.position;
        go.transform.rotation = this.transform.rotation;
        go.transform.gameObject.SetActive(true);

        go.Go(Target);
        // Frequency is shots per second: a value of 2 gives 0.5 s between rockets.
        time = 1 / Frequency;
        CurrentAmmo--;

        Audio.PlayAction(ShootSound);
    }

    public void Reload()
    {
        CurrentReload -= Time.deltaTime;
        if (CurrentReload <= 0)
        {
            CurrentAmmo = Ammo;
        }
    }
}
