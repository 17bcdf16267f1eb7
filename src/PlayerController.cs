/*
 * Controls the player character of a 2D car game, both seated in a car and on foot. On Start it
 * loads its stats from config, sets up lazily created health, weapon and skin modules, and
 * subscribes to the parent car's death so the player drops out when the car dies. Update runs each
 * frame: while Enabled and out of the car it moves and checks the ground, and it fires through the
 * weapon module and a shared rockets pool while not dead. Health ratios, deaths and car exits or
 * entries are raised as events for other scripts. Trigger tags, fluffy pickup and landing, and
 * immortality timers switch it between these states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    

    [HideInInspector]
    public bool isDie = false;

    [HideInInspector]
    private Car2DHealthModuleBase _healthmodule;
    /// <summary>
    /// Creates and attaches a new health component on first access and caches it; later reads
    /// return the same instance.
    /// </summary>
    public Car2DHealthModuleBase HealthModule
    {
        get
        {
            if (_healthmodule == null)
            {
                _healthmodule = gameObject.AddComponent<Car2DHealthModuleBase>();
            }

            return _healthmodule;
        }
    }

    [HideInInspector]
    private Car2DWeaponModuleBase _bombmodule;
    Coroutine _shockCoroutine = null;

    /// <summary>
    /// Restarting the coroutine means a new shock runs its full length from now instead of adding
    /// to the one already running.
    /// </summary>
    public void TakeShockBullet(float shockTime)
    {
        if (_shockCoroutine != null)
        {
            StopCoroutine(_shockCoroutine);
            this.CanShoot = true;
        }
        _shockCoroutine = StartCoroutine(ShockCoroutine(shockTime));
    }

    /// <summary>
    /// Counts elapsed frame time until shockTime passes and keeps canShoot false meanwhile, which
    /// blocks Fire. A shockTime of 0 or less re-enables shooting on the first pass.
    /// </summary>
    IEnumerator ShockCoroutine(float shockTime)
    {
        float currentTime = 0f;

        canShoot = false;

        while (currentTime < shockTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }

        canShoot = true;

        yield break;
    }


    public Car2DWeaponModuleBase WeaponModule
    {
        get
        {
            if (_bombmodule == null)
            {
                _bombmodule = gameObject.AddComponent<Car2DWeaponModuleBase>();
            }

            return _bombmodule;
        }
    }


    [HideInInspector]
    private Car2DAnimatorSkiner _skinerModule;
    /// <summary>
    /// Looks for an existing skinner component before adding one, so one already on the object is
    /// reused.
    /// </summary>
    private Car2DAnimatorSkiner SkinerModule
    {
        get
        {
            if (_skinerModule == null)
            {
                _skinerModule = gameObject.GetComponent<Car2DAnimatorSkiner>();

                if (_skinerModule == null)
                {
                    _skinerModule = gameObject.AddComponent<Car2DAnimatorSkiner>();
                }

            }

            return _skinerModule;
        }
    }

    private CarController _car;

    /// <summary>
    /// Reading this has a side effect: the first successful lookup also caches the parent car's
    /// Rigidbody2D into CarBody. Code that uses CarBody therefore needs Car to have been read
    /// first.
    /// </summary>
    private CarController Car
    {
        get
        {
            if (_car == null)
            {
                _car = gameObject.GetComponentInParent<CarController>();

                if (_car != null)
                {
                    CarBody = _car.gameObject.GetComponent<Rigidbody2D>();
                }
            }

            return _car;
        }
    }

    private Rigidbody2D CarBody;

    private SliderJoint2D _joint;

    /// <summary>
    /// A joint created here is connected to CarBody, so it only links to the car if Car was read
    /// before this first access, as Start does.
    /// </summary>
    private SliderJoint2D _Joint
    {
        get
        {
            if (_joint == null)
            {
                _joint = gameObject.GetComponent<SliderJoint2D>();

                if (_joint == null)
                {
                    _joint = gameObject.AddComponent<SliderJoint2D>();
                    _joint.connectedBody = CarBody;
                }
            }
            return _joint;
        }
    }

    [HideInInspector]
    public bool IsInCar = true;
    [HideInInspector]
    public bool CanShoot = true;
    [HideInInspector]
    private bool _isShooting = true;
    private Bar healthBar;

    /// <summary>
    /// Creates the bar on first access from the "Bar" prefab in Resources, colours it red and makes
    /// it follow this transform at an offset of 10 units up.
    /// </summary>
    private Bar HealthBar
    {
        get
        {
            if (healthBar == null)
            {
                Bar bar = GameObject.Instantiate(Resources.Load("Bar") as GameObject).GetComponent<Bar>();
                bar._Color = Color.red;
                bar.MovePoint = this.transform;
                bar.Distance = new Vector2(0, 10);
                healthBar = bar;
            }

            return healthBar;
        }
    }

    private Animator _anim;

    private Animator Anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = gameObject.GetComponent<Animator>();
            }

            return _anim;
        }
    }

    private Rigidbody2D _body;

    private Rigidbody2D Body
    {
        get
        {
            if (_body == null)
            {
                _body = gameObject.GetComponent<Rigidbody2D>();
            }

            return _body;
        }
    }

    private float speed = 25f;
    private float jumpForce = 4f;
    private float rechargeTime = 1f;
    private float rocketsNumber = 1f;
    private float storageCapacity = 5f;
    bool canShootOrJump = true;
    public bool canShoot = true;
    private bool _enabled = false;
    [HideInInspector]
    public Transform ShootPoint;

    /// <summary>
    /// Every assignment, including one with the current value, pushes the flag into both the weapon
    /// and the health module.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            bool val;
            _enabled = val = value;

            WeaponModule.moduleEnabled = val;
            HealthModule.moduleEnabled = val;

        }
    }

    public bool isShooting
    {
        get
        {
            return _isShooting;
        }
        set
        {
            _isShooting = value;
        }
    }

    // ------------------------------------------- Events ---------------------------------------------
    public delegate void MyDelegate();

    public event MyDelegate OnDie;
    public event MyDelegate OnShoot;
    public event MyDelegate OnOutCar;
    public event MyDelegate OnInCar;

    public delegate void ValueChangedDelegate(float value);

    public event ValueChangedDelegate OnHeathChanged;
    public event ValueChangedDelegate OnWeaponChanged;

    /// <summary>
    /// Reports health as a ratio of current to max, e.g. 30 of 120 gives 0.25. A ratio of 0 or
    /// below triggers Death from here.
    /// </summary>
    public void HealthChanged()
    {
        float health = _healthmodule._Barrel.Value / _healthmodule._Barrel.MaxValue;
        HealthBar.Value = health;

        if (OnHeathChanged != null)
        {
            OnHeathChanged(health);
        }

        if (health <= 0)
        {
            Death();
        }
    }

    void OnShootCallback()
    {
        if (OnShoot != null)
        {
            OnShoot();
        }
    }

    /// <summary>
    /// Unlike the health event, this passes the weapon barrel's raw value, not a ratio.
    /// </summary>
    void WeaponChanged()
    {
        if (OnWeaponChanged != null)
        {
            OnWeaponChanged(_bombmodule._Barrel.Value);
        }
    }

    /// <summary>
    /// Unsubscribing from the car's OnDie stops the car from calling OutCar on this object after it
    /// is destroyed.
    /// </summary>
    void ClearEventListeners()
    {
        OnHeathChanged = null;
        OnWeaponChanged = null;
        OnDie = null;
        OnShoot = null;

        if (this.Car != null)
            Car.OnDie -= OutCar;
    }

    void OnDestroy()
    {
        ClearEventListeners();
    }

    /// <summary>
    /// Turning colliders into triggers here matches the seated state that Start assumes.
    /// </summary>
    public void OnEnable()
    {
        canShootOrJump = true;
        canShoot = true;
        isShooting = true;
        shouts = GetComponentInChildren<BobShouts>();
        SetColliders(false);
    }

    // Use this for initialization
    public void Start()
    {
        Init();
        IsInCar = true;
        // Without a parent car the player is dropped out at once so it can move on foot.
        if (this.Car != null)
        {
            Car.OnDie += OutCar;
        }
        else
        {
            OutCar();
        }

        HealthBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// PlayerSettings has to run before the modules are initialised and UpdatePlayerSettings after,
    /// because the latter overrides magazine and delay values that PlayerSettings first sets.
    /// </summary>
    public void Init()
    {
        PlayerSettings();

        HealthModule.Init(null, HealthChanged);

        WeaponModule.Init(transform, WeaponChanged, OnShootCallback);

        SkinerModule.Init();

        UpdatePlayerSettings();
    }

    public void PlayerSettings()
    {
        SerializableClasses.PlayerValues.PlayerStartData data = Config.Load<SerializableClasses.PlayerValues.PlayerStartData>("PlayerStartValue");

        // Health is written three times: base value, then the armor-level entry (level 1 reads
        // index 0), then scaled. For example a value of 100 with any suit other than "GIJoe"
        // becomes 130.
        HealthModule._Barrel.Value = HealthModule._Barrel.MaxValue = data._health.BaseValue;

        if (Progress.Car.armorActLev > 0)
            HealthModule._Barrel.Value = HealthModule._Barrel.MaxValue = data.healthValues[Progress.Car.armorActLev - 1];

        float k = 1f;

        if (Progress.Player.activeBobSuit != "GIJoe")
            k = 1.3f;

        HealthModule._Barrel.Value = HealthModule._Barrel.MaxValue = _healthmodule._Barrel.Value * k;

        speed = data._engine.MaxSpeed;
        jumpForce = data._jump.Power;

        WeaponModule._Barrel.Restore = true;
        WeaponModule.Distance = data._bullets.Distance;
        WeaponModule._Barrel.RestoreTime = data._bullets.RestoreTime;
        WeaponModule._Barrel.MaxValue = data._bullets.MaxValue;

        WeaponModule._Barrel.Value = data._bullets.Value;
        WeaponModule.StartPower = data._bullets.StartPower;
        WeaponModule.PauseTime = data._bullets.PauseTime;
        shootdelay = data._bullets.PauseTime;

        // Magazine values set here are replaced by the selected gun's entry in
        // UpdatePlayerSettings, except for the gun "Han.".
        storageCapacity = data._bullets._Bullet.magazineCapacity;
        currentCapacity = data._bullets._Bullet.magazineCapacity;
    }

    public void ChangeSkin(int index)
    {
    }

    public void ChangeGunSkin()
    {
        string curGun = Progress.Player.activeBobGun;
        SkinerModule.ChangeGun(curGun);

        string curSuitSkin = Progress.Player.activeBobSuit;
        SkinerModule.ChangeSuit(curSuitSkin);
    }

    public void UpdatePlayerSettings()
    {
        Progress.PlayerUpgrades pd = Progress.Player;

        SerializableClasses.PlayerData pdd = Config.Load<SerializableClasses.PlayerData>("PlayerSettings");

        ChangeGunSkin();

        RaceLogic.tripleRocketsCoof = pdd.TripleRocketsCoof;
        RaceLogic.TripleRocketsCoof_1 = pdd.TripleRocketsCoof_1;
        RaceLogic.TripleRocketsCoof_2 = pdd.TripleRocketsCoof_2;
        RaceLogic.TripleRocketsCoof_3 = pdd.TripleRocketsCoof_3;
        RaceLogic.TripleRocketsCoof_4 = pdd.TripleRocketsCoof_4;

        // The loop keeps the last entry whose gunName matches; if none matches, index stays 0 and
        // the first entry is used.
        if (Progress.Player.activeBobGun != "Han.")
        {
            int index = 0;
            for (int i = 0; i < pdd.Bullets.Length; i++)
            {
                if (pdd.Bullets[i].gunName == Progress.Player.activeBobGun)
                {
                    index = i;
                }
            }

            SerializableClasses.PlayerData.Bullet bullet = pdd.Bullets[index];

            countOfBullets = bullet.countOfBullets;
            storageCapacity = bullet.magazineCapacity;
            currentCapacity = bullet.magazineCapacity;
            shootdelay = bullet.delay;
            offsetBulletAngle = bullet.offsetAngle;
            WeaponModule.PauseTime = shootdelay;
            BuletName = bullet.bulletName;

            // Pushes the chosen bullet's damage and name into the shared pool so rockets fetched
            // by name in Fire carry it.
            RocketsPool.instance.UpdateModuleValues(bullet.dmg, BuletName);
        }

        // Only the listed gun names assign a sound; "Han." and any other name leave shootSound as
        // it was, possibly null.
        switch (Progress.Player.activeBobGun)
        {
            case "Oneshot":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun0);
                };
                break;

            case "Peacesmacker":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun0);
                };
                break;

            case "MP3":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun5);
                };
                break;

            case "Scuzi":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun5);
                };
                break;

            case "Shotgun":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun2);
                };
                break;

            case "Blaster":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun1);
                };
                break;

            case "Rambow":
                shootSound = () => {
                    Audio.PlayAction(Audio.Action.OnShootGun3);
                };
                break;

            case "Han.":

                break;
        }
    }

    public void ChangeSkin(int progres, string name)
    {
        SkinerModule.ChangeProgres(progres, name);
    }

    /// <summary>
    /// Tag "CarOut" drops the player out of the car and "CarIn" puts it back, telling RaceLogic the
    /// matching house state first.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == "CarOut")
        {
            RaceLogic.instance.OnPlayerHouseState(true);
            OutCar();
        }

        if (coll.tag == "CarIn")
        {
            RaceLogic.instance.OnPlayerHouseState(false);
            InCar();
        }
    }

    public void OutCar()
    {
        // The guard makes repeated exits harmless, which matters because the scale step below
        // would otherwise grow by 1.5 each time.
        if (!IsInCar || isDie)
            return;

        if (Car!= null)
        {
            Car.StopRestoreBonus();
            // Reparents to the car body's parent so the player stops moving with the car while
            // staying in the same hierarchy.
            transform.parent = CarBody.transform.parent;
            Car.Enabled = false;
        }

        transform.rotation = Quaternion.identity;
        Body.fixedAngle = true;
        Anim.SetBool("Out", true);
        IsInCar = false;
        isShooting = false;
        SetColliders(true);
        ActivateJoints(IsInCar);
        HealthBar.gameObject.SetActive(true);
        if (OnOutCar != null)
            OnOutCar();
        // Enlarges by 1.5 out of the car; InCar divides by the same factor to undo it.
        transform.localScale = transform.localScale * 1.5f;
        // Out of the car the delay between shots is the recharge time; InCar restores shootdelay.
        WeaponModule.PauseTime = rechargeTime;

        // Toggling off and on re-sends the enabled state to both modules after the exit.
        Enabled = false;
        Enabled = true;
    }

    public void InCar()
    {
        if (IsInCar)
            return;

        Body.fixedAngle = false;
        // Clearing IsRevived here ends the damage immunity that Revive grants, so wounds count
        // again on the next exit.
        IsRevived = false;
        Anim.SetBool("In", true);
        IsInCar = true;
        isShooting = true;
        SetColliders(false);
        ActivateJoints(IsInCar);
        transform.localScale = transform.localScale / 1.5f;
        HealthBar.gameObject.SetActive(false);
        if (OnInCar != null)
            OnInCar();

        // Without a car the state is still switched to seated, but no reparenting or car enabling
        // happens.
        if (Car == null)
            return;

        transform.parent = CarBody.transform;
        WeaponModule.PauseTime = shootdelay;
        Car.Enabled = true;
    }
    /// <summary>
    /// Passing true includes inactive children. With enable false every collider becomes a trigger,
    /// so the seated player raises trigger events without physical contact.
    /// </summary>
    void SetColliders(bool enable)
    {
        Collider2D[] allColliders = gameObject.GetComponentsInChildren<Collider2D>(true);
        System.Array.ForEach(allColliders, (c) => { c.isTrigger = !enable; });
    }


    [HideInInspector]
    public bool IsRevived = false;

    /// <summary>
    /// Stops immortality without restoring the saved health, because PlayerSettings and
    /// UpdatePlayerSettings reload the stats anyway. IsRevived makes Wound ignore damage until the
    /// next InCar.
    /// </summary>
    public void Revive()
    {
        StopCoroutine(_immortalCoroutine);
        _immortalActive = false;
        IsRevived = true;
        PlayerSettings();
        UpdatePlayerSettings();
    }

    // Update is called once per frame
    public void Update()
    {
        // The L key check runs before the Enabled guard, so it works even while the player is
        // disabled.
        if (Input.GetKeyDown(KeyCode.L))
        {
            TEST();
        }

        if (!Enabled)
            return;

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            shouts.ShowShout(UnityEngine.Random.Range(0, 14));
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            this.FinishGame();
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            this.InCar();
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            this.OutCar();
        }

        // Move also refreshes grounded, so Jump only sees current ground contact while the player
        // is out of the car.
        if ( !IsInCar && !isDie)
        {
            Move();
        }
        else
        {
            Sit();
        }

        if (!isDie)
            Fire();
    }

    [HideInInspector]

    public string BuletName;

    [HideInInspector]
    public int countOfBullets;

    [HideInInspector]
    public float offsetBulletAngle;

    void TEST()
    {
        GameObject fluffy = (GameObject)Resources.Load("FluffyToPick");
        Instantiate(fluffy, this.transform.position, Quaternion.identity);
    }

    bool _gotFluffy = false;
    FluffyToPickScript _fluffy = null;

    public GameObject fluffyObject = null;

    /// <summary>
    /// Показывает окно финиша с Бобом, попутно выпуская из него Пушинку
    /// 
    /// fluffyObject - должен быть дочерним объектом BOB-а , лучше в Гизмо, выключенным по-умолчанию
    /// </summary>
    /// <returns></returns>
    public IEnumerator FinishGameCycle()
    {

        if (fluffyObject == null)
            throw new System.Exception("No 'Fluffy' object in BOB!!!");

        // _gotFluffy is set by OnFluffyPickup; FinishGame clears it first, so the wait covers a
        // fresh pickup.
        while (!_gotFluffy)
        {
            yield return 0;
        }

        Anim.SetBool("final",true);

        // Waits until the fluffy child is switched off, e.g. by the final animation.
        while ((fluffyObject.activeSelf == true))
        {
            yield return 0;
        }

        _fluffy.gameObject.SetActive(false); //собственную укарадем, чтоб из Пула не возвращали

        // The four-second pause gives time after the fluffy is hidden before the finish window
        // appears.
        yield return new WaitForSeconds(4f);

        RaceLogic.instance.ShowFinishWindowOnGameFinished();
    }


    /// <summary>
    /// Делаем игрока неуязвимым
    /// </summary>
    Coroutine _immortalCoroutine = null;
    float originalHealth = 0;
    float originalMaxHealth = 0;
    bool _immortalActive = false;
    /// <summary>
    /// A running immortality is ended first by restoring the saved health. Without that, the new
    /// cycle would save 1e6 as the original and keep it afterwards.
    /// </summary>
    public void BecomeImmortal(float time = 3f)
    {
        if (_immortalCoroutine != null && _immortalActive)
        {
            StopCoroutine(_immortalCoroutine);
            HealthModule._Barrel.MaxValue = originalMaxHealth;
            HealthModule._Barrel.Value = originalHealth;
            // OnHeathChanged is invoked only when a listener is subscribed.
            if (OnHeathChanged != null)
                OnHeathChanged(1f);
            HealthBar.Value = 1f;
        }
        _immortalCoroutine = StartCoroutine(ImmortalPlayerCycle(time));
    }

    /// <summary>
    /// Sets health and max to 1e6 for the given time and reports a full bar, then puts back the
    /// values saved at the start.
    /// </summary>
    IEnumerator ImmortalPlayerCycle(float time = 3f)
    {
        this.originalHealth = this.HealthModule._Barrel.Value;
        this.originalMaxHealth = this.HealthModule._Barrel.MaxValue;
        this.HealthModule._Barrel.Value = this.HealthModule._Barrel.MaxValue = 1e6f;
        _immortalActive = true;
        if (OnHeathChanged != null)
            OnHeathChanged(1f);
        HealthBar.Value = 1f;
        yield return new WaitForSeconds(time);
        this.HealthModule._Barrel.MaxValue = this.originalMaxHealth;
        this.HealthModule._Barrel.Value = this.originalHealth;
        _immortalActive = false;
        if (OnHeathChanged != null)
            OnHeathChanged(1f);
        HealthBar.Value = 1f;
    }

    public void FinishGame()
    {
        _gotFluffy = false;
        Enabled = false;
    }

    /// <summary>
    /// Order matters: OutCar first puts the player on foot, then immortality runs for 8 seconds.
    /// canShootOrJump false blocks Fire and Jump while Enabled true keeps movement running.
    /// </summary>
    public void OnFluffyLanded()
    {
        OutCar();
        BecomeImmortal(8f);
        canShootOrJump = false;
        Enabled = true;
    }

    public void OnFluffyPickup(FluffyToPickScript fluffy)
    {
        _fluffy = fluffy;
        _gotFluffy = true;
        Enabled = false;
    }

    // Public
    public void Wound(float value)
    {
        if (IsInCar || IsRevived)
            return;

        HealthModule.ChangeHealth(value - value / 100f * ramCoefficient);
    }

    public void BossCollision(EnemyController c)
    {
        // Wounding by minus the current health empties it. Death is then called directly because
        // Wound does nothing while the player is seated or revived.
        Wound(-HealthModule._Barrel.Value);
        if (!isDie)
            Death();
    }

    public void Move()
    {
        // Skipped while the game is paused so velocity and grounded are not changed with time
        // stopped.
        if (Time.timeScale == 0)
            return;
        // Horizontal speed is set every frame, so the player runs right at a constant speed
        // whatever collisions do; vertical velocity is kept.
        Body.velocity = new Vector2(speed, Body.velocity.y);

        // Checks a circle of radius 3.25 centred 2 units below the player, using the default
        // offsets, against the Ground and Constructions layers.
        grounded = Physics2D.OverlapCircle(
                        new Vector2(transform.position.x, transform.position.y + offsetGroundChecker),
                        radiusGroundChecker, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Constructions"));

        Anim.SetBool("Jump", !grounded);

    }
    public float offsetGroundChecker = -2f;
    public float radiusGroundChecker = 3.25f;

    public void Jump()
    {
        if (!Enabled || !canShootOrJump)
            return;

        if (grounded && !IsInCar && !this.isDie)
        {
            // Zeroing vertical velocity first makes every jump impulse give the same rise, whether
            // the player was falling or rising.
            Body.velocity = new Vector2(Body.velocity.x, 0f);
            Body.AddForce(new Vector2(0f, jumpForce), ForceMode2D.Impulse);
            Audio.PlayAction(Audio.Action.OnBobJump);
        }
    }

    bool grounded = false;
    float ramCoefficient = 0;
    BobShouts shouts;

    public void Sit()
    {
    }

    public void Death()
    {
        CircleCollider2D collider = this.GetComponent<CircleCollider2D>();
        // Moves the circle collider's centre down to -0.75 on y, keeping x.
        collider.offset = new Vector2(collider.offset.x, -0.75f);
        // Disabling first stops Update from moving or firing after death.
        Enabled = false;
        HealthBar.Value = 0;
        healthBar.gameObject.SetActive(false);

        if (OnHeathChanged != null)
        {
            OnHeathChanged(0);
        }

        Body.velocity = new Vector2(0, 0);
        Body.fixedAngle = true;
        Audio.PlayAction(Audio.Action.OnFallBob);
        isDie = true;

        if (OnDie != null)
        {
            OnDie();
        }
    }

    public void DeathAnim(float type)
    {
        Anim.SetFloat("deathType", type);
        Anim.SetBool("Death", true);
    }

    public void ActivateJoints(bool b)
    {
        if (_Joint != null)
        {
            _Joint.enabled = b;
        }
    }

    System.Action shootSound;

    public void Fire()
    {
        if (!WeaponModule.canShoot
            || !canShoot
            || !Enabled
            || !canShootOrJump
            || ShootPoint == null
            || !this.CanShoot
            || !this.isShooting)
        {
            return;
        }

        CheckTargets();

        if (shootSound != null)
            shootSound();

        // Each bullet comes from the pool by name; a null result skips that bullet but the rest
        // are still fired.
        for (int i = 0; i < countOfBullets; i++)
        {
            it = RocketsPool.instance.GetRocket(BuletName);

            if (it == null)
                continue;

            it.BodySpeed = Body.velocity.x;
            it.Go(WeaponModule.Target);
            
            if (countOfBullets == 0)
                it.transform.localRotation = Quaternion.Euler(0f, 0f, ShootPoint.eulerAngles.z);
            else
            {
                // Spreads bullets around the shoot point angle: with 3 bullets and an offset of
                // 10, halfThree is 1 and the angles are +10, 0 and -10. With 4 bullets they are
                // +20, +10, 0 and -10.
                int halfThree = countOfBullets / 2;

                it.transform.localRotation = Quaternion.Euler(0f, 0f, ShootPoint.eulerAngles.z + offsetBulletAngle * (halfThree - i));
            }

            WeaponModule.Fire(it.transform, ShootPoint.position + new Vector3(1f, 0), shottingForce:Vector2.zero);

            it.transform.position = ShootPoint.position + new Vector3(1f, 0);
            it.transform.gameObject.SetActive(true);

        }

        // Reload runs once per Fire call, not once per bullet, so a spread shot uses one magazine
        // unit.
        Reload();
    }

    private float shootdelay = 0;
    private float currentCapacity = 0;

    IItemBase it;

    /// <summary>
    /// With capacity 5, five shots count the magazine down to 0 and the sixth triggers the recharge
    /// pause and refills it. Seated, shooting is only blocked until the weapon module allows it
    /// again.
    /// </summary>
    private void Reload()
    {
        if (IsInCar)
        {
            WeaponModule.canShoot = false;
            return;
        }

        if (currentCapacity > 0)
        {
            currentCapacity--;

            WeaponModule.PauseTime = shootdelay;
            WeaponModule.canShoot = false;
        }
        else
        {
            Anim.SetBool("Recharge", true);
            WeaponModule.PauseTime = rechargeTime;
            WeaponModule.canShoot = false;
            this.currentCapacity = storageCapacity;
        }
    }

    public void AddTarget(Transform enemy)
    {
        // Skips transforms already in the target list, so each enemy is added once.
        if (!WeaponModule.Targets.Contains(enemy))
        {
            WeaponModule.AddTarget(enemy);
        }
    }

    private Collider2D[] hitColliders = new Collider2D[20];

    private void CheckTargets()
    {
        // Targets are rebuilt on every shot from colliders within weapon range, using a 20-slot
        // buffer, so extra hits beyond 20 are ignored.
        WeaponModule.Targets.Clear();
        int count = Physics2D.OverlapCircleNonAlloc(ShootPoint.position, this.WeaponModule.Distance, hitColliders, (1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Object") | 1 << LayerMask.NameToLayer("OnlyWheezbangs")));
        for (int i = 0; i < hitColliders.Length && i < count; i++)
        {
            Vector3 pos = hitColliders[i].transform.position;
            // Only objects to the right of the player, ahead in the run direction, become targets.
            if (pos.x > transform.position.x)
            {
                AddTarget(hitColliders[i].transform);
            }
        }
    }

    public void ShowShout(BobShouts.ShoutEvent shoutEvent)
    {
        this.shouts.ShowShout(shoutEvent);
    }
}
