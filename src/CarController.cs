/*
 * Runs a player vehicle on top of Car2DController. Init loads per-car start values and upgrade
 * tables into the suspension, engine, health, jump, turbo and weapon modules, and wires module
 * callbacks that are raised again as this class's events. FixedUpdate keeps the car accelerating
 * and levels its tilt while Enabled. Jump allows two impulses until a landing contact resets the
 * counter. Fire spreads one or three pooled rockets over enemies ahead of the car. The turbo,
 * repair and berserker coroutines share currentBoostre, the haveToStop flags and the inner timers
 * to cancel or extend each other, and Death disables the car and deactivates it one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SerializableClasses;
using System.Linq;
using System;

public class CarController : Car2DController
{
    /// <summary>
    /// ReskinCar, Revive and the armor step in DamageHull skip this when it is not assigned.
    /// </summary>
    public CarUpgrade carUpgrader;

    #region Delegates. Optional
    /// <summary>
    /// Raised in HealthChanged after Death once health reaches zero, and in BossCollision before
    /// Death.
    /// </summary>
    public event CarDelegate OnDie;

    public event CarDelegate OnShoot;

    /// <summary>
    /// Receives health as a fraction of MaxValue on each health callback and once at the end of
    /// Init.
    /// </summary>
    public event ValueChangedDelegate OnHeathChanged;

    public event ValueChangedDelegate OnWeaponChanged;

    /// <summary>
    /// Receives RestoredValue divided by 600 from Wound while the restore buffer is positive.
    /// </summary>
    public event ValueChangedDelegate OnRefreshChanged;

    /// <summary>
    /// Booster events take (value, firstTime). The first call sends 1 divided by the full duration
    /// with firstTime true, later calls send the remaining fraction, and Death sends (0, false).
    /// </summary>
    public event OnBoosterChangedDelegate OnBerserkerChanged;

    public event OnBoosterChangedDelegate OnTripleRocketsChange;

    public event OnBoosterChangedDelegate OnTurboChanged;

    public event OnBoosterChangedDelegate OnRepairChanged;
    #endregion

    /// <summary>
    /// Kept so that a new shock can stop the running timer and start again from zero instead of
    /// stacking.
    /// </summary>
    Coroutine _shockCoroutine;
	Bar rechargerBar;
	/// <summary>
	/// Percentage taken off incoming damage in Wound. It is set from start data and replaced by the
	/// Ram upgrade table when that upgrade is bought.
	/// </summary>
	private float RamCoefficient;
	PlayerController _player;

	void OnEnable()
	{
		StartCoroutine(SetupShadow());
	}


	/// <summary>
	/// Outside the map state, waits one frame, then turns the Shadow component off for one frame
	/// and back on, so its disable and enable handlers run again once the car is in place.
	/// </summary>
	IEnumerator SetupShadow()
	{
        if (Game.currentState == Game.gameState.Map)
        {
            yield break;
        }
        yield return 0;

		Shadow myShadow = GetComponent<Shadow>();
		if(myShadow)
		{
			myShadow.enabled = false;
			yield return 0;
			myShadow.enabled = true;
		}
	}

	/// <summary>
	/// Registered as the health module callback in Init. For example, a Value of 30 with a MaxValue
	/// of 120 sends 0.25 to listeners. At 0 or below, Death runs before the OnDie listeners.
	/// </summary>
	public void HealthChanged()
	{
        float val = HealthModule._Barrel.Value / HealthModule._Barrel.MaxValue;
        if (OnHeathChanged != null)
        {
            OnHeathChanged(val);
        }
        if (val <= 0)
        {
            Death();
            if (OnDie != null)
            {
                OnDie();
            }
        }
     }

    void OnShootCallback()
    {
        if(OnShoot != null)
        {
            OnShoot();
        }
    }

	/// <summary>
	/// Lazily creates the Bar prefab from Resources and parents it to the car. For car index 3 it
	/// sits at a fixed local offset of (0, 3); other cars follow ShootPoint at a distance of (0,
	/// 2).
	/// </summary>
	Bar RechargerBar
	{
		get
		{
			if(rechargerBar == (Bar)null)
			{
				Bar r = Instantiate(Resources.Load("Bar") as GameObject).GetComponent<Bar>();
				r._Color = new Color32(29, 82, 131, 255);
				if(thisCar != 3)
				{
					r.MovePoint = ShootPoint;
					r.Distance = new Vector2(0, 2);
				}
				r.transform.parent = this.transform;
				if(thisCar == 3)
				{
					r.transform.localPosition = new Vector2(0, 3);
				}
				rechargerBar = r;
			}
			return rechargerBar;
		}
	}

	/// <summary>
	/// Unlike HealthChanged, this passes the raw weapon barrel value, not a fraction.
	/// </summary>
	void WeaponChanged()
	{
		if(OnWeaponChanged != null)
		{
			OnWeaponChanged(WeaponModule._Barrel.Value);
		}
	}


	/// <summary>
	/// CanShoot is reset by hand because a stopped coroutine never reaches its own final line. The
	/// new coroutine clears it again at once.
	/// </summary>
	public void TakeShockBullet(float shockTime, GameObject effect)
	{
        if (_shockCoroutine != null)
        {
            StopCoroutine(_shockCoroutine);
            CanShoot = true;
        }
        
        _shockCoroutine = StartCoroutine(ShockCoroutine(shockTime, effect));
    }

    /// <summary>
    /// Keeps CanShoot false for shockTime seconds of scaled time and moves the effect onto the car
    /// each frame while the effect is active. For example, a 2 second shock at 50 fps lasts about
    /// 100 frames.
    /// </summary>
    IEnumerator ShockCoroutine(float shockTime, GameObject effect)
    {
        float timer = 0;
        CanShoot = false;
        while (timer < shockTime)
        {
            if (effect && effect.activeSelf)
            {
                effect.transform.position = transform.position;
            }
            timer += Time.deltaTime;
            yield return 0;
        }
        CanShoot = true;
    }

    /// <summary>
    /// Drops the subscribers of these events so that destroyed cars no longer call back into
    /// listeners.
    /// </summary>
    void ClearEventListeners()
    {
		OnRepairChanged = null;
		OnTurboChanged = null;
		OnTripleRocketsChange = null;
		OnBerserkerChanged = null;
        OnHeathChanged = null;
        OnWeaponChanged = null;
        OnDie = null;
        OnShoot = null;
    }

    /// <summary>
    /// Stops the looping berserker or turbo sound, which would otherwise keep playing after the car
    /// is gone.
    /// </summary>
    void OnDestroy()
    {
        if(snd_onBerzerk!= null)
        {
            snd_onBerzerk.Stop();
        }
        ClearEventListeners();
    }

    /// <summary>
    /// Lazily finds and caches the PlayerController on this object or its children.
    /// </summary>
    public PlayerController Player
    {
        get
        {
            if (_player == null)
            {
                _player = gameObject.GetComponentInChildren<PlayerController>();
            }
            return _player;
        }
    }

    #region Turbo
    [HideInInspector]
    public bool isFalling = false;
	int jumpNum = 0;
	#endregion

	/// <summary>
	/// Setting true plays the car's start sound. The engine brake holds whenever the car is
	/// disabled, and the weapon module follows the value. Death relies on the getter so that it
	/// runs only once.
	/// </summary>
	public override bool Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;
            if(value)
            {
                Audio.PlayAction(startAction);
            }
			Break(!Enabled);
			WeaponModule.moduleEnabled = value;
        }
    }

    /// <summary>
    /// Wheels are the non-trigger circle colliders that have a Rigidbody2D in their parents and are
    /// not tagged Player. Two colliders under the same body add that body twice. The list is cached
    /// in wheelsrigitbodyes.
    /// </summary>
    public List<Rigidbody2D> WheelsRigitbodies()
    {
        if(wheelsrigitbodyes == null)
        {
            CircleCollider2D[] components = GetComponentsInChildren<CircleCollider2D>();
            List<Rigidbody2D> result = new List<Rigidbody2D>();
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].isTrigger == false && components[i].GetComponentInParent<Rigidbody2D>() != null && components[i].tag != "Player")
                {
                    result.Add(components[i].GetComponentInParent<Rigidbody2D>());
                }
                wheelsrigitbodyes = result;
            }
        }
        return wheelsrigitbodyes;
    }
    List<Rigidbody2D> wheelsrigitbodyes;

    Rigidbody2D body;
    /// <summary>
    /// Lazily caches the root Rigidbody2D, which Jump, Fire and FixedUpdate read.
    /// </summary>
    public Rigidbody2D Body
    {
        get
        {
            if(body == null)
            {
                body = GetComponent<Rigidbody2D>();
            }
            return body;
        }
    }

    public List<Rigidbody2D> _bodyRegitBodyes = new List<Rigidbody2D>();
    /// <summary>
    /// Holds every Rigidbody2D in the hierarchy, including the root. It is rebuilt only while the
    /// list is empty. Jump applies its impulse to each body, and InitJump and InitTurbo receive the
    /// list.
    /// </summary>
    public List<Rigidbody2D> BodyRegitBodyes
    {
        get
        {
            if (_bodyRegitBodyes.Count == 0)
            {
                Rigidbody2D[] components = GetComponentsInChildren<Rigidbody2D>();
                List<Rigidbody2D> result = new List<Rigidbody2D>();
                for (int i = 0; i < components.Length; i++)
                {
                    result.Add(components[i]);
                }
                _bodyRegitBodyes = result;
            }
            return _bodyRegitBodyes;
        }
    }
    Audio.Action startAction;
    Audio.Action jumpAction;

    /// <summary>
    /// Flags for the running timed boosters. The other boosters read them to decide what to cancel.
    /// </summary>
    [HideInInspector] public bool 
		IsBerserker = false,
		IsTripleRokcets = false,
		IsTurbo = false,
		isRepair = false;
    [HideInInspector]
    public bool EnableControlls = true;
    [HideInInspector]
    public bool CanShoot = true;

    [HideInInspector]
    public Transform ShootPoint;
    [HideInInspector]
    public int RestoreCharge,
    BerserkerCharge,
    TurboCharge;

    IItemBase it;
    AudioAction snd_onBerzerk;

    public GameObject _turboEffect, _repairEffect;

    [HideInInspector]
    public float
    HealthRepairPerSecondValue = 25.0f,

    RestoreHealthVelue = 100,
    RestoredValue = 0;

    float
    berserkerTimeValue,
    turboTimeValue,
    repairTimeValue,
    tripleRocketsTime;

    string _projectileName;
    /// <summary>
    /// This rocket name replaces the car's own projectile while pepper missiles are active.
    /// </summary>
    string _pepperProjectileName = "Pepper_Rocket";
    float _pepperRocketDamageBonus;

    /// <summary>
    /// currentBoostre records whether the turbo or the repair coroutine owns the car. Berserker is
    /// tracked separately through IsBerserker.
    /// </summary>
    public enum booster
    {
        turbo,
        rapair,
        none
    }

    int thisCar;

    SerializableClasses.CarsValues.StartData
    startData;

    SerializableClasses.CarData
    settingsData;

    /// <summary>
    /// Set by other boosters, by Death or by StopTurbo. The running coroutine checks its flag each
    /// frame, leaves its loop and clears the flag.
    /// </summary>
    bool
    haveToStopBerserk = false,
    haveToStopTurbo = false,
    haveToStopRepair = false;

    /// <summary>
    /// Seconds left in each booster. Writing them again while a booster runs extends it without
    /// starting a second coroutine.
    /// </summary>
    float
    innerBerserkTimer = 0,
    innerTurboTimer = 0,
    innerRepairTimer = 0;

    /// <summary>
    /// CarSettings fills module values from start data. The Init calls then hand the modules their
    /// bodies and callbacks. UpdateCarSettings runs last, so upgraded values overwrite start data.
    /// The closing HealthChanged pushes the first health fraction.
    /// </summary>
    public void Init(int activeCar)
    {
        thisCar = activeCar;

        ReskinCar(activeCar, Progress.cars[activeCar]);
        CarSettings(activeCar);
        InitSuspension(Body, WheelsRigitbodies());
        InitEngine(WheelsRigitbodies());
        InitHealth(DamageHull, HealthChanged);
        InitJump(BodyRegitBodyes, null);
        InitTurbo(BodyRegitBodyes, null);
        // When ShootPoint is unset, it falls back to the car's own transform before the weapon is
        // initialised.
        InitWeapon((ShootPoint == null) ? ShootPoint = transform : ShootPoint, WeaponChanged, OnShootCallback);
        InitSkiner();
		UpdateCarSettings(activeCar, Progress.cars[activeCar]);
        HealthChanged();

    }

    /// <summary>
    /// An upgrade level of 0 leaves that part's visual unchanged. Any other level is passed
    /// straight to the upgrader.
    /// </summary>
    private void ReskinCar(int activeCar, Progress.CarUpgrades _Car)
    {
        if (_Car.armorActLev != 0 && carUpgrader)
            carUpgrader.SetUpgrade("Armor", _Car.armorActLev);
        if (_Car.rechargerActLev != 0 && carUpgrader)
            carUpgrader.SetUpgrade("Reloader", _Car.rechargerActLev);
        if (_Car.ramActLev != 0 && carUpgrader)
            carUpgrader.SetUpgrade("Ram", _Car.ramActLev);
        if (_Car.launcherActLev != 0 && carUpgrader)
            carUpgrader.SetUpgrade("Launcher", _Car.launcherActLev);
        if (_Car.wheelsActLev != 0 && carUpgrader)
            carUpgrader.SetUpgrade("Wheels", _Car.wheelsActLev);
    }

    /// <summary>
    /// Returns early on the map, before anything is loaded. The car index selects the start and
    /// jump sounds. Indices outside 0 to 4 leave both sound actions as they were.
    /// </summary>
    public void CarSettings(int activeCar)
    {
        if (Game.currentState == Game.gameState.Map)
        {
            return;
        }

        startData = Config.Load<CarsValues.StartData>("CarStartValue_" + activeCar);

        switch (activeCar)
        {
            case 0: startAction = Audio.Action.OnStartRace; jumpAction = Audio.Action.OnCarJump; break;
            case 1: startAction = Audio.Action.OnStartRace; jumpAction = Audio.Action.OnCarJump; break;
            case 2: startAction = Audio.Action.OnBikeStart; jumpAction = Audio.Action.OnCarJump; break;
            case 3: startAction = Audio.Action.OnJetStart; jumpAction = Audio.Action.OnJetJump; break;
            case 4: startAction = Audio.Action.OnStartRace; jumpAction = Audio.Action.OnCarJump; break;
        }
        //setup custom car data
		Barrel hp = HealthModule._Barrel;
		// Value and MaxValue are both set to the base health so the car starts at full health.
		float HP = startData._health.BaseValue;
        HealthModule._Barrel.Value = HP;
        hp.MaxValue = HP;
		RamCoefficient = startData._health.RamCoefficient;

        EngineModule.MaxSpeed = startData._engine.MaxSpeed;
        EngineModule.Torque = startData._engine.Torque;

        SuspensionModule.BodyMass = startData._suspansion.BodyMass;
        SuspensionModule.WheelMass = startData._suspansion.WheelMass;
        SuspensionModule.SpringMass = startData._suspansion.SpringMass;
        SuspensionModule.Distance = startData._suspansion.Distance;
        SuspensionModule.Frequency = startData._suspansion.Frequency;
        SuspensionModule.Damping = startData._suspansion.Damping;
        SuspensionModule.WheelsFriction = startData._suspansion.WheelsFriction;
        SuspensionModule.RotationAcceleration = startData._suspansion.RotationAcceleration;

		TurboModule.Power = startData._turbo.Power;
		TurboModule.Angle = startData._turbo.Angle;
		TurboModule._Barrel.MaxValue = startData._turbo.MaxValue;
		TurboModule._Barrel.Value = startData._turbo.Value;
		TurboModule._Barrel.UsageValue = startData._turbo.UsageValue;
		TurboModule._Barrel.RestoreTime = startData._turbo.RestoreTime;

        JumpModule._forceMode = ForceMode2D.Impulse;
        JumpModule.Power = startData._jump.Power;
        JumpModule.Angle = startData._jump.Angle;

        // The weapon barrel refills over the same PauseTime that spaces shots.
        WeaponModule._Barrel.Restore = true;
        WeaponModule.Distance = startData._rockets.Distance;
        WeaponModule._Barrel.MaxValue = startData._rockets.MaxValue;
        WeaponModule._Barrel.Value = startData._rockets.Value;
        WeaponModule.StartPower = startData._rockets.StartPower;
        WeaponModule.PauseTime = startData._rockets.PauseTime;
        WeaponModule._Barrel.RestoreTime = startData._rockets.PauseTime;

        // The bonus comes from the pepper rocket prefab's damage, or 100 when the prefab has no
        // RocketScript.
        GameObject proj = Resources.Load("Pepper_Rocket") as GameObject;
        var script = proj.GetComponent<RocketScript>();
        _pepperRocketDamageBonus = script != null ? script.Damage : 100;


        _projectileName = startData._rockets._Rocket.Name;
        
        // The pool is set up with the start rocket's stats, then module damage is applied under
        // this object's name. UpdateCarSettings may replace that damage later.
        RocketsPool.instance.Init(
            startData._rockets._Rocket.FlyTime,
            startData._rockets._Rocket.AngularSpeed,
            startData._rockets._Rocket.Speed,
            startData._rockets._Rocket.dmg,
            startData._rockets._Rocket.force,
            startData._rockets._Rocket.radius,
            startData._rockets._Rocket.Name
            );
        
        RocketsPool.instance.UpdateModuleValues(startData._rockets._Rocket.dmg, transform.gameObject.name);

        // Booster durations in seconds. The berserker duration is multiplied by the charge, and
        // the turbo duration is doubled when bought.
        RestoreHealthVelue = startData._boosters.RestoreHealthValue;

        berserkerTimeValue = startData._boosters.BerserkerTimeValue;
        turboTimeValue = startData._boosters.TurboTimeValue;
        repairTimeValue = startData._boosters.RepairTimeValue;
    }

    /// <summary>
    /// Tables are indexed by upgrade level minus one, so level 2 reads element [1], and level 0
    /// keeps the start data. settingsData is kept because Fire reads the Launcher table from it for
    /// every volley.
    /// </summary>
    public void UpdateCarSettings(int activeCar, Progress.CarUpgrades _Car)
    {
        settingsData = Config.Load<CarData>("CarSettings_" + activeCar);

        if (_Car.armorActLev != 0)
        {
            HealthModule.UpdateModuleValue(settingsData.Health[_Car.armorActLev - 1]);
        }

        if (_Car.rechargerActLev != 0)
        {
            WeaponModule.PauseTime = settingsData.Reloader[_Car.rechargerActLev - 1];
            WeaponModule._Barrel.RestoreTime = settingsData.Reloader[_Car.rechargerActLev - 1];
        }

        if (_Car.ramActLev != 0)
        {
			RamCoefficient = settingsData.Ram[_Car.ramActLev - 1];
        }

        if (_Car.launcherActLev != 0)
        {
            RocketsPool.instance.UpdateModuleValues(settingsData.Launcher[_Car.launcherActLev - 1], transform.gameObject.name);
        }

        // The wheels upgrade drives jump power, jump angle and engine torque together.
        if (_Car.wheelsActLev != 0)
        {
            JumpModule.Power = settingsData.WheelsPower[_Car.wheelsActLev - 1];
            JumpModule.Angle = settingsData.WheelsAngle[_Car.wheelsActLev - 1];
            EngineModule.Torque = settingsData.Torque[_Car.wheelsActLev - 1];
        }
    }


    /// <summary>
    /// Reactivates the object, refills health and resets the armor visual and the hull damage skin
    /// to state 0.
    /// </summary>
    public void Revive()
    {
        gameObject.SetActive(true);
		HealthModule._Barrel.Value = HealthModule._Barrel.MaxValue;
        if (carUpgrader)
            carUpgrader.armorUpgrade.ChangeState(0);

		SkinerModule.ChangeProgres(0, "HullDamage");
    }

    
    /// <summary>
    /// Does nothing while the health module is disabled, which is the case during turbo and
    /// berserker. While RestoredValue is positive it absorbs the value, and only an overflow passes
    /// through. For example, a buffer of 50 and a value of -80 leave -30, and with RamCoefficient
    /// 20 this becomes -30 - (-6) = -24 applied to health.
    /// </summary>
    public void Wound(float value)
    {
		if(!HealthModule.moduleEnabled)
			return;
		if(RestoredValue > 0)
        {
            RestoredValue += value;
            if(OnRefreshChanged != null)
            {
                OnRefreshChanged(RestoredValue / 600f);
            }
            if(RestoredValue < 0)
            {
                value = RestoredValue;
            }
            else
            {
                return;
            }
        }
        ChangeHealth(value - ((value/100) *RamCoefficient));
    }

    /// <summary>
    /// While the health module is disabled, the enemy dies instead of the car. Otherwise the player
    /// handles the collision, then OnDie fires before Death.
    /// </summary>
    public void BossCollision(EnemyController c)
    {
        if(!HealthModule.moduleEnabled)
        {
            c.Death(false);
            return;
        }
        Player.BossCollision(c);
        if (OnDie != null)
        {
            OnDie();
        }
        Death();
    }

    #region GFX
    /// <summary>
    /// Health callback that maps the value it receives to a visual damage state. The "Anihilator"
    /// car updates its ram visual instead of the hull skin. Any exception from these updates ends
    /// the call quietly.
    /// </summary>
    public void DamageHull(float damage)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        try
        {
            int state = GetDegreeDamage(damage);
            if(Progress.game.activeBobCar != "Anihilator")
                SkinerModule.ChangeProgres(state, "HullDamage");
            
            if (carUpgrader)
                carUpgrader.armorUpgrade.ChangeState(state);

            if (Progress.game.activeBobCar == "Anihilator")
                carUpgrader.ramUpgrade.ChangeState(state);
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Values below 30 give state 2, values from 30 to below 60 give state 1, and anything else
    /// gives 0. For example, 45 gives 1.
    /// </summary>
    int GetDegreeDamage(float p)
    {
        if (p < 30)
        {
            return 2;
        }
        if (p >= 30 && p < 60)
        {
            return 1;
        }
        return 0;
    }


    /// <summary>
    /// The Enabled guard makes repeated calls do nothing. Setting Enabled false engages the brake
    /// and disables the weapon.
    /// </summary>
    public void Death()
    {
        if (!Enabled)
        {
            return;
        }
        Enabled = false;

        Audio.PlayAction(Audio.Action.OnDestroyCar);

        // Sends (0, false) to each booster listener so their displays empty at once.
        if (OnTripleRocketsChange != null)
        {
            OnTripleRocketsChange(0, false);
        }
        if (OnBerserkerChanged != null)
        {
            OnBerserkerChanged(0, false);
        }
        if (OnRepairChanged != null)
        {
            OnRepairChanged(0, false);
        }
        if (OnTurboChanged != null)
        {
            OnTurboChanged(0, false);
        }

        // Volleys return to one rocket, and the repair and turbo loops are told to stop.
        rocketsNumber = 1;

        haveToStopRepair = true;
        haveToStopTurbo = true;

        StartCoroutine(DeathCoroutine());
    }

    /// <summary>
    /// Empties the turbo display, then detaches and hides the repair effect and drops the reference
    /// to it.
    /// </summary>
    public void StopRestoreBonus()
    {
        if(OnTurboChanged != null)
        {
            OnTurboChanged(0, false);
        }
        if (_repairEffect != null && _repairEffect.activeSelf)
        {
            _repairEffect.transform.parent = null;
            _repairEffect.SetActive(false);
            _repairEffect = null;
        }
    }

    /// <summary>
    /// Waits one frame before the cleanup and deactivation, so the rest of the frame that called
    /// Death still runs with the object active.
    /// </summary>
    IEnumerator DeathCoroutine()
    {
        yield return 0;
        StopRestoreBonus();
        gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Ends a jump on the first contact while falling. It unlocks rotation for non-raptor cars,
    /// reports landing to the raptor, and resets jumpNum so both jumps are available again. Because
    /// isFalling is cleared, the landing sound plays once per landing.
    /// </summary>
    public void OnCollisionStay2DChild()
    {
        if (isFalling)
        {
            if (!raptor)
            {
                Body.fixedAngle = false;
            }
            #region Turbo
            isFalling = false;
			#endregion
			if(raptor)
			{
				raptor.SetJumpInfo(true);
			}
			jumpNum = 0;
            Audio.PlayAction(Audio.Action.OnCarLanding);
        }
    }

    public void FixedUpdate()
    {
        if (!Enabled)
        {
            return;
        }
        // rotation.z is a quaternion component, sin(angle/2), not degrees. 0.3 is about 35° and
        // -0.25 is about -29°, so tilts past these bounds are steered back.
        var b = Body.transform.rotation;
        if (b.z > 0.3f)
        {
            Rotate(-1);
        }
        else
        if (Body.transform.rotation.z < -0.25f)
        {
            Rotate(1);
        }
        else
        {
            Rotate(0);
        }

        // Acceleration is skipped while time is paused.
        if(Time.deltaTime != 0)
            Accelerate(1);
	}

	
    /// <summary>
    /// The first press on the ground and one more press in the air each apply an impulse. For
    /// example, a ground jump sets jumpNum to 1, an air jump raises it to 2, and further presses
    /// are ignored until OnCollisionStay2DChild resets it.
    /// </summary>
    public void Jump(bool Use)
    {
        if (!EnableControlls || !Enabled)
        {
            return;
        }
        #region Jump


        if (!isFalling && jumpNum < 1)
        {
            if (JumpModule.moduleEnabled)
            {
                if (!raptor)
                {
                    Body.fixedAngle = true;
                }
                // Vertical speed is cleared first so the jump height does not depend on the
                // current fall speed.
                Body.velocity = new Vector2(Body.velocity.x, 0);
                for (int i = 0; i < BodyRegitBodyes.Count; i++)
                {
					// An impulse scaled by each body's mass gives every body the same velocity
					// change of JumpModule.Power, so the parts rise together.
					BodyRegitBodyes[i].AddForce(Vector2.up * JumpModule.Power*BodyRegitBodyes[i].mass, ForceMode2D.Impulse);
                }
                jumpNum++;
                Audio.PlayAction(jumpAction);
            }

            // The car counts as airborne even when the jump module is disabled and no force was
            // applied.
            isFalling = true;

			if(raptor)
			{
				raptor.SetJumpInfo(false);
			}

			return;
        }
        if (isFalling && jumpNum < 2)
        {
            if (JumpModule.moduleEnabled)
            {
                if (!raptor)
                {
                    Body.fixedAngle = true;
                }
                Body.velocity = new Vector2(Body.velocity.x, 0);
                for (int i = 0; i < BodyRegitBodyes.Count; i++)
                {
                    BodyRegitBodyes[i].AddForce(Vector2.up * JumpModule.Power * BodyRegitBodyes[i].mass, ForceMode2D.Impulse);
                }
                jumpNum++;
                Audio.PlayAction(jumpAction);
            }
        }
        #endregion
    }

    float rocketsDamageCoof = -1.0f;
    int activeLevel = -1;

    bool canShoot = true;
    /// <summary>
    /// Rockets per volley: 3 when triple rockets were bought or picked up, otherwise 1. Triple-rocket
    /// damage is scaled by a coefficient chosen from the active level.
    /// </summary>
    public void Fire()
    {
        // A volley needs the weapon module ready, no active shock and an enabled car. The module's
        // canShoot is cleared at the end, so the module decides when the next volley may fire.
        if (!WeaponModule.canShoot || !CanShoot || !Enabled)
        {
            return;
        }
        CheckTargets();
        rocketsNumber = (RaceLogic.boughtTripleRockets || IsTripleRokcets) ? 3 : 1;

        if (!RaceLogic.boughtTripleRockets && !IsTripleRokcets)
            rocketsDamageCoof = 1f;
        else
        {
            // The level is read from the last character of Progress.game.activeLevel. Values 1 to
            // 4 select a coefficient. Any other value logs the level and keeps the coefficient
            // from the previous call.
            activeLevel = int.Parse(Progress.game.activeLevel.Last().ToString());
            if(activeLevel == 1)
                rocketsDamageCoof = RaceLogic.TripleRocketsCoof_1;
            else if (activeLevel == 2)
                rocketsDamageCoof = RaceLogic.TripleRocketsCoof_2;
            else if (activeLevel == 3)
                rocketsDamageCoof = RaceLogic.TripleRocketsCoof_3;
            else if (activeLevel == 4)
                rocketsDamageCoof = RaceLogic.TripleRocketsCoof_4;

            else Debug.Log("none level - " + activeLevel);
        }   
                
        // Rockets share one health budget on the first target. For example, against an enemy with
        // 150 health and 100 damage per rocket, the first rocket leaves 50, and the second drives
        // the budget to -50 and removes the target. The third rocket finds a budget of 0 or less
        // and reads the next target's health. A target without EnemyController gets one rocket and
        // is removed.
        var closestRocketTargets = WeaponModule.ClosestTargets;
        float additionalTargetHealth = -1.0f;
        for (int i = 0; i < rocketsNumber; i++)
        {
            it = RocketsPool.instance.GetRocket(!SkillsManager.IsPepperMissilesActive ? _projectileName : _pepperProjectileName);
            if (it == null) continue;

            // The base damage is the start rocket damage at launcher level 0, otherwise the
            // upgrade table entry. It is scaled by the triple-rocket coefficient, and the pepper
            // bonus is added unscaled afterwards.
            it.Damage = (Progress.cars[thisCar].launcherActLev <= 0 ? startData._rockets._Rocket.dmg : settingsData.Launcher[Progress.cars[thisCar].launcherActLev - 1]) * rocketsDamageCoof;
            if(SkillsManager.IsPepperMissilesActive)
            {
                it.Damage += _pepperRocketDamageBonus;
            }
            it.BodySpeed = Body.velocity.x;

            it.transform.position = ShootPoint.position;

            (it as RocketScript).weaponModule = WeaponModule;
            Transform closestTarget = null;
            if (closestRocketTargets.Count > 0)
            {
                closestTarget = closestRocketTargets.First();
                var enemy = closestTarget.GetComponent<EnemyController>();
                if (enemy)
                {
                    if (additionalTargetHealth <= 0f)
                        additionalTargetHealth = enemy.Health;
                    
                    additionalTargetHealth -= it.Damage;
                    
                    if (additionalTargetHealth < 0f)
                        closestRocketTargets.Remove(closestTarget);
                }
                else
                {
                    closestRocketTargets.Remove(closestTarget);
                }
            }

            it.Go(closestTarget);
            // Each rocket is angled from the ShootPoint parent by i times 30 plus angleOffset.
            // With the defaults, three rockets leave at +30, +60 and +90 degrees.
            it.transform.localRotation = Quaternion.Euler(0, 0, ShootPoint.parent.eulerAngles.z + i * angleDifferenceBetweenRockets + angleOffset);
            Fire(it.transform, ShootPoint.position, Vector2.zero);
            it.transform.gameObject.SetActive(true);


            Pool.Animate(Pool.Particles.rocketSmoke, it.transform, null);
            Audio.PlayAction(Audio.Action.OnLaunchRocket);
        }
        WeaponModule.canShoot = false;
        InGameAchievementsManager.Instance.usedRocket = true;
        GuiSkillBarController.OnFireAct.Invoke();
    }

	/// <summary>
	/// Skips enemies the weapon module already holds, so a target never appears twice.
	/// </summary>
	public void AddTarget(Transform enemy)
	{
		if(!WeaponModule.Targets.Contains(enemy))
		{
			WeaponModule.AddTarget(enemy);
		}
    }

    float radius = 30.0f;
    /// <summary>
    /// Rebuilds the target list on every Fire from Enemy, OnlyWheezbangs and Object colliders
    /// within WeaponModule.Distance of ShootPoint. Only colliders whose x is greater than the car's
    /// are kept.
    /// </summary>
    private void CheckTargets()
    {
        WeaponModule.Targets.Clear();

        int numColliders = Physics2D.OverlapCircleNonAlloc(ShootPoint.position, WeaponModule.Distance, hitColliders, (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("OnlyWheezbangs")) | (1 << LayerMask.NameToLayer("Object")));
        for (int i = 0; i < hitColliders.Length && i <numColliders; i++)
        {
            var cachedVector = hitColliders[i].transform.position;
            if (cachedVector.x > transform.position.x)
            {
                AddTarget(hitColliders[i].transform);
            }
        }
    }
    /// <summary>
    /// Reused buffers avoid allocating on each query. Each query looks at no more than 20
    /// colliders.
    /// </summary>
    Collider2D[] hitColliders = new Collider2D[20];
    Collider2D[] colliders = new Collider2D[20];

    float rocketsNumber = 1.0f;
    public float angleOffset = 30.0f;
    float angleDifferenceBetweenRockets = 30.0f;

    public void Break(bool isBreak)
    {
        EngineModule.Break(isBreak);
    }
    public delegate void CarDelegate();
    public delegate void OnBoosterChangedDelegate(float value, bool firstTime);
    public delegate void ValueChangedDelegate(float value);


    /// <summary>
    /// Computed once on first use, with -1 marking "not yet computed".
    /// </summary>
    int _layerCast = -1;
    int layerCast
    {
        get
        {
            if (_layerCast == -1)
            {
                _layerCast = LayerMask.GetMask("Collectible");
            }
            return _layerCast;
        }
    }

    #region Boosters
    public  booster currentBoostre = booster.none;
    /// <summary>
    /// Cancels berserker and repair first. If a turbo is already running, only its timer is
    /// refilled to turboTimeValue, even when bought. Otherwise a new turbo starts with the current
    /// charge, which is then zeroed.
    /// </summary>
    public void TurboBonus(bool bought = false)
    {
        if (IsBerserker)
        {
            currentBoostre = booster.none;
            haveToStopBerserk = true;
        }

        if (currentBoostre == booster.rapair)
        {
            currentBoostre = booster.none;
            haveToStopRepair = true;
        }

        if (currentBoostre == booster.turbo)
        {
            currentBoostre = booster.turbo;
            innerTurboTimer = turboTimeValue;
        }
        else
        {
            currentBoostre = booster.turbo;
            StartCoroutine(TurboBonusTime(TurboCharge, bought));
            TurboCharge = 0;
        }
    }

    /// <summary>
    /// Same pattern as TurboBonus: berserker and turbo are cancelled. A running repair only gets
    /// its timer refilled, and otherwise a new repair starts.
    /// </summary>
    public void RestoreHealth()
    {
        if (IsBerserker)
        {
            currentBoostre = booster.none;
            haveToStopBerserk = true;
        }

        if (currentBoostre == booster.turbo)
        {
            currentBoostre = booster.none;
            haveToStopTurbo = true;
        }

        if (currentBoostre == booster.rapair)
        {
            currentBoostre = booster.rapair;
            innerRepairTimer = repairTimeValue;
        }
        else
        {
            currentBoostre = booster.rapair;
            StartCoroutine(RestoreHealthTime());
        }
    }

    /// <summary>
    /// Repair and turbo are stopped through their flags. A running berserker is refilled to one
    /// charge's worth of time. For example, with 5 seconds and charge 2 it started at 10, so a
    /// refill sets 5 and progress shows 0.5.
    /// </summary>
    public void Berserker()
    {
        if (isRepair)
        {
            haveToStopRepair = true;
        }

        if (IsTurbo)
        {
            haveToStopTurbo = true;
        }

        if (IsBerserker)
        {
            innerBerserkTimer = berserkerTimeValue;
        }
        else
        {
            StartCoroutine(Berserker(BerserkerCharge));
            BerserkerCharge = 0;
        }
    }

    #region Coroutines
    /// <summary>
    /// Waits one frame before clearing its stop flag and starting.
    /// </summary>
    IEnumerator RestoreHealthTime()
    {
        yield return 0;
        GameObject _obj;

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Repair);
            
        haveToStopRepair = false;
        _obj = Pool.Animate(Pool.Name(Pool.Objects.RepairEffect), transform.position, null);
        _repairEffect = _obj;
        if (_obj)
        {
            _obj.transform.parent = transform;
            _obj.transform.localScale = Vector3.one;
            // The effect's local offset depends on the active car name: "Bike" and "UltraRaptor"
            // each have their own position, and other cars use the origin.
            _obj.transform.localPosition = ((Progress.game.activeBobCar == "Bike") ? new Vector3(1, 1.8f, 0) : ((Progress.game.activeBobCar == "UltraRaptor") ? new Vector3(1, -1.25f,0) : Vector3.zero));
            _obj.transform.eulerAngles = transform.eulerAngles;
        }
        isRepair = true;
        if (OnRepairChanged != null)
        {
            OnRepairChanged(1f / repairTimeValue, true);
        }

        innerRepairTimer = repairTimeValue;
        currentBoostre = booster.rapair;
        // Heals HealthRepairPerSecondValue times the frame time each frame. For example, a 4
        // second repair at 25 per second restores 100. The loop ends early when another booster
        // takes currentBoostre or haveToStopRepair is set.
        while (innerRepairTimer > 0)
        {
            if (currentBoostre != booster.rapair || haveToStopRepair)
            {
                currentBoostre = booster.none;
                haveToStopRepair = false;
                break;
            }
            innerRepairTimer -= Time.deltaTime;
            ChangeHealth(HealthRepairPerSecondValue * Time.deltaTime);
            if (OnRepairChanged != null)
            {
                OnRepairChanged(innerRepairTimer / repairTimeValue, false);
            }
            yield return 0;
        }

        // The repair effect is detached and hidden whether the repair ran out or was stopped.
        currentBoostre = booster.none;
        isRepair = false;
        if (_obj)
        {
            _obj.transform.parent = null;
            _obj.SetActive(false);
            _repairEffect = null;
        }
    }

    /// <summary>
    /// Lasts berserkerTimeValue times the charge. The health module is disabled every frame of the
    /// loop and enabled again afterwards, so the car takes no damage while it runs.
    /// </summary>
    IEnumerator Berserker(int charge)
    {
        yield return 0;
        GameObject _obj;

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Berserk);

        haveToStopBerserk = false;

        IsBerserker = true;
        canShoot = false;

        snd_onBerzerk = Audio.GetAction(Audio.Action.OnStartBerzerk);
        // The berserker sound loops until it is stopped here or in OnDestroy.
        snd_onBerzerk.clips[0].loop = true;
        snd_onBerzerk.InvokeAction();

        _obj = Pool.Animate(Pool.Name(Pool.Objects.BerzerkEffect), new Vector3(transform.position.x - 1.5f, transform.position.y, transform.position.z), null);
        if (_obj != null)
        {
            _obj.transform.parent = transform;
            _obj.transform.position = new Vector3(transform.position.x - 1.5f, transform.position.y, transform.position.z);
            // The effect receives one charge's duration, not the multiplied total.
            _obj.GetComponent<BerserkerEffect>().Effect(berserkerTimeValue);
        }
        if (_obj != null)
        {
            _obj.transform.eulerAngles = transform.eulerAngles;
        }

        innerBerserkTimer = berserkerTimeValue * charge;
        if (OnBerserkerChanged != null)
        {
            OnBerserkerChanged(1f / (berserkerTimeValue * charge), true);
        }

        while (innerBerserkTimer > 0)
        {
            if (haveToStopBerserk)
            {
                haveToStopBerserk = false;
                break;
            }
            innerBerserkTimer -= Time.deltaTime;

            HealthModule.moduleEnabled = false;

            if (OnBerserkerChanged != null)
            {
                OnBerserkerChanged(innerBerserkTimer / (berserkerTimeValue * charge), false);
            }
            yield return null;
        }
        canShoot = true;
        IsBerserker = false;

        snd_onBerzerk.Stop();

        HealthModule.moduleEnabled = true;
        BerserkerCharge = 0;
        if (_obj)
        {
            _obj.transform.parent = null;
            _obj.SetActive(false);
        }
    }

    /// <summary>
    /// Waits until the car is enabled, so a turbo bought before the race starts only when driving
    /// begins. The looping sound is held back until the pre-race state ends.
    /// </summary>
    IEnumerator TurboBonusTime(int charge, bool bought = false)
    {
        while (!Enabled)
        {
            yield return 0;
        }
        yield return 0;

        GameObject _obj;

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Turbo);

        haveToStopTurbo = false;
        IsTurbo = true;
        snd_onBerzerk = Audio.GetAction(Audio.Action.OnStartBerzerk);
        snd_onBerzerk.clips[0].loop = true;
        StartCoroutine(WaitForRaceToStartToPlaySound(snd_onBerzerk));

        _obj = Pool.Animate(Pool.Name(Pool.Objects.TurboEffect), new Vector3(transform.position.x - 1.5f, transform.position.y - 0.5f, transform.position.z), null);
        if (_obj != null)
        {
            _obj.transform.parent = transform;
            _obj.transform.position = new Vector3(transform.position.x - 1.5f * transform.localScale.x, transform.position.y - 0.5f * transform.localScale.y, transform.position.z);
            _obj.transform.localScale = Vector3.one;
        }

        // Car index 4 gets smaller boosts of 1.8 and 1.6 instead of 2.2 and 2.
        var speedCoofAngle = thisCar != 4 ? 2.2f : 1.8f;
        var turnimgSpeedCoof = thisCar != 4 ? 2f : 1.6f;

        // Dividing by the same factors at the end undoes the boost. For example, a MaxSpeed of 20
        // becomes 44 and then returns to 20.
        EngineModule.MaxSpeed *= speedCoofAngle;
        SuspensionModule.RotationAcceleration *= turnimgSpeedCoof;


        if (_obj)
        {
            _obj.transform.eulerAngles = transform.eulerAngles;
        }

        // A bought turbo lasts twice as long. Progress is divided by the same doubled length, so
        // its display still runs from 1 down to 0.
        innerTurboTimer = (bought) ? turboTimeValue * 2 : turboTimeValue;
        if (OnTurboChanged != null)
        {
            OnTurboChanged(1f / turboTimeValue, true);
        }

        currentBoostre = booster.turbo;

        while (innerTurboTimer > 0)
        {
            // Damage is blocked on every frame of the turbo and allowed again once the loop ends.
            HealthModule.moduleEnabled = false;

            if (currentBoostre != booster.turbo || haveToStopTurbo)
            {
                currentBoostre = booster.none;
                haveToStopTurbo = false;
                if (OnTurboChanged != null)
                {
                    OnTurboChanged(0f, false);
                }
                break;
            }
            innerTurboTimer -= Time.deltaTime;
            if (OnTurboChanged != null)
            {
                OnTurboChanged(innerTurboTimer / ((bought) ? turboTimeValue * 2 : turboTimeValue), false);
            }
            yield return null;
        }

        currentBoostre = booster.none;

        HealthModule.moduleEnabled = true;
        IsTurbo = false;
        snd_onBerzerk.Stop();

        SuspensionModule.RotationAcceleration /= turnimgSpeedCoof;
        EngineModule.MaxSpeed /= speedCoofAngle;
        TurboCharge = 0;
        if (_obj)
        {
            _obj.transform.parent = null;
            _obj.SetActive(false);
        }
    }

    /// <summary>
    /// Polls once per frame and plays the action as soon as the game leaves the pre-race state.
    /// </summary>
    IEnumerator WaitForRaceToStartToPlaySound(AudioAction audioAction)
    {
        while (Game.currentState == Game.gameState.PreRace) { yield return 0; }
        audioAction.InvokeAction();
    }

    #endregion
    #endregion

    #region Magnet
    /// <summary>
    /// Pulls collectibles within radius toward the car. The lerp factor is the frame time times 60
    /// divided by distance. At 60 fps and a distance of 10 this moves 10%, about 1 unit per frame,
    /// so the pull speed stays close to constant at any distance.
    /// </summary>
    void Magnet()
    {
        int numColliders = Physics2D.OverlapCircleNonAlloc(transform.position, radius, colliders, layerCast);
        for (int i = 0; i < colliders.Length && i < numColliders; i++)
        {
            if (colliders[i] == null) continue;
            colliders[i].transform.position = Vector2.Lerp(colliders[i].transform.position, transform.position, Time.deltaTime * 60 / Vector2.Distance(colliders[i].transform.position, transform.position));
        }
    }

    /// <summary>
    /// Enables the first BoosterMagnet found in the scene.
    /// </summary>
    public void SetMagnet()
    {
        FindObjectOfType<BoosterMagnet>().Enable();
    }
    #endregion

    /// <summary>
    /// A bought triple rocket sets a RaceLogic flag, which Fire reads on every volley.
    /// </summary>
    public void SetTripleRockets()
    {
        RaceLogic.boughtTripleRockets = true;
        rocketsNumber = 3;
    }

    /// <summary>
    /// Ignored during berserker. A running triple-rocket timer is refilled to 15 seconds instead of
    /// starting a second coroutine.
    /// </summary>
    public void TripleRockets()
    {
        if (IsBerserker)
        {
            return;
        }
        if (tripleRocketsTime <= 0)
        {
            StartCoroutine(TripleRocketsTime());
        }
        else
        {
            tripleRocketsTime = 15f;
        }
    }

    /// <summary>
    /// Sends the remaining fraction of 15 seconds every frame, then returns to one rocket per
    /// volley.
    /// </summary>
    IEnumerator TripleRocketsTime()
    {
        IsTripleRokcets = true;
        rocketsNumber = 3;
        tripleRocketsTime = 15f;
        for (; tripleRocketsTime >= 0;)
        {
            tripleRocketsTime -= Time.deltaTime;
            if (OnTripleRocketsChange != null)
            {
                OnTripleRocketsChange(tripleRocketsTime / 15f, false);
            }
            yield return null;
        }
        rocketsNumber = 1;
        IsTripleRokcets = false;
    }


	public void EnableSuspension(bool enable)
	{
		SuspensionModule.moduleEnabled = enable;
	}

    public void StopTurbo()
    {
        haveToStopTurbo = true;
    }

    public void ChangeSmokeFromWheels()
    {
        Scan(transform);
    }

    /// <summary>
    /// Walks the hierarchy depth-first and calls ChangeParticles on each CollisionEvent. An
    /// inactive child is skipped together with all of its descendants.
    /// </summary>
    void Scan(Transform obj)
    {
        for (int i = 0; i < obj.childCount; i++)
        {
            Transform t = obj.GetChild(i);

            if(!t.gameObject.activeSelf)
                continue;

            CollisionEvent mainComponent = t.GetComponent(typeof(CollisionEvent)) as CollisionEvent;

            if (mainComponent != null)
            {
                mainComponent.ChangeParticles();
            }

            Scan(t);
        }
    }

    Raptor raptor;
	/// <summary>
	/// Once a raptor is registered, jumps and landings report to it, and the body's rotation lock
	/// is left alone.
	/// </summary>
	internal void PublishForJump(Raptor raptor)
	{
		this.raptor = raptor;
	}

	 
}
