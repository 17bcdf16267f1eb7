/*
 * Drives a single enemy or boss: it moves each frame, takes damage, reacts to contact with the car
 * or player, and on death pays out coins, updates achievement counters and deactivates itself for
 * pooling. OnEnable scales health and damage by the multipliers and OnDisable divides them back,
 * so each enable and disable pair leaves the base values intact. Bosses differ throughout. They
 * follow the target's horizontal movement instead of using physics, and they can retreat while the
 * player picks a new car. Their death first runs an explosion coroutine that then calls Death
 * again with forceDeath set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EnemyController : MonoBehaviour
{
    public delegate void OnDeathDelegate();
    public delegate void DelayDelegate(float num);
    /// <summary>
    /// Raised in Death before the object is deactivated; the delegate as it stands in OnEnable is
    /// also handed to the boss shield.
    /// </summary>
    public event OnDeathDelegate OnDeath;
	
	private string carMain = "CarMain";
	private string player = "Player";
	private string BossCollision = "BossCollision";
    private string Wound = "Wound";

    private Rigidbody2D _body; 
    /// <summary>
    /// Looks up the Rigidbody2D on first access and caches it; if there is none it stays null and
    /// Move does nothing.
    /// </summary>
    public Rigidbody2D Body
	{
		get
		{
			if(_body == null)
			{
				_body = gameObject.GetComponent<Rigidbody2D>();
			}
			return _body;
		}
	}
    /// <summary>
    /// Holds the scaled value only while the object is enabled; otherwise it is the base maximum.
    /// </summary>
    public float maxHealth;
	public float Health = 100;

    public float Speed;

    /// <summary>
    /// Boss properties (not used for simple enemy)
    /// </summary>
    public Transform Target;
    public bool isLastBossOnLevel; //using for next Level
    public bool isFinalBoss; // Should use FluffyToPick
    public bool hasShield;
    private Renderer[] allRenderers;
    private Bar healthBar;

    /// <summary>
    /// Built on first access, and only once the pool is initialised and isHealthBar is set;
    /// otherwise it returns null and callers skip bar updates. The bar follows the tallest renderer
    /// and sits one renderer height above it, so a height of 4 gives an offset of (0, 4), halved to
    /// (0, 2) for the two named objects.
    /// </summary>
    public Bar HealthBar
    {
        get
        {
            if (healthBar == null && Pool.instance.init && isHealthBar)
            {
                GameObject go = Pool.Animate(Pool.Name(Pool.Objects.Bar), transform.position);
                Bar bar = go.GetComponent<Bar>();

                Renderer rend = GetObjectBounds();

                bar._Color = Color.red;
                bar.MovePoint = rend.transform;
                bar.Distance = new Vector2(0, rend.bounds.size.y);
                if(name == "Dcr_Sentinel_03")
                {
                    bar.Distance = new Vector2(0, rend.bounds.size.y * 0.5f);
                }
                else if(name == "Final_boss")
                {
                    bar.Distance = new Vector2(0, rend.bounds.size.y * 0.5f);
                }
                healthBar = bar;
            }
            return healthBar;
        }
    }

    /// <summary>
    /// Returns the renderer whose top is highest, scored as bounds height plus transform y. A
    /// sprite 2 high at y 1 scores 3 and loses to one 1 high at y 3, which scores 4. The list is
    /// gathered once and cached, preferring sprite renderers and falling back to mesh renderers.
    /// </summary>
    private Renderer GetObjectBounds()
    {
        if (allRenderers == null)
        {
            allRenderers = GetComponentsInChildren<SpriteRenderer>();

            if (allRenderers.Length == 0)
                allRenderers = GetComponentsInChildren<MeshRenderer>();
        }

        if (allRenderers.Length == 0)
            return new Renderer();

        Renderer longest = allRenderers[0];
        for (int i = 1; i < allRenderers.Length; i++)
        {
            if (allRenderers[i].bounds.size.y + allRenderers[i].transform.position.y > longest.bounds.size.y + longest.transform.position.y)
                longest = allRenderers[i];
        }

        return longest;
    }

    /// <summary>
    /// Applied in OnEnable and undone in OnDisable, so it must stay the same and nonzero while the
    /// object is enabled, or the divide will not restore the base value.
    /// </summary>
    [HideInInspector]
    public float HealthMultiplier = 1f;
    [HideInInspector]
    public float DamageMultiplier = 1f;
    public float Damage = 100;

    public enum enemyType
    {
        none,
        staticEnemy,
        moveEnemy,
        flyEnemy,
        animalEnemy,
        bossEnemy
    }

    public enemyType Type;

	public bool isHealthBar = true;

	/// <summary>
	/// The audio clip to be played when the enemy is destroyed.
	/// </summary>
	public Audio.Action DestroySound;
    public int BossLevel;
    public int Price;

    /// <summary>
    /// Percentage of skill damage a boss ignores; AddDamage uses it only for skill hits on bosses.
    /// </summary>
    [Range(0, 100)]
    public float skillDamageResistance = 95f;
    public int numberOfBoss = -1;
    public Vector3 shieldOffset = Vector3.zero;
    
    public float healthPercentForShield = 20f;

	public void OnEnable()
	{
        if (hasShield)
        {
            // Spawns the shield 10 units to the right, since subtracting Vector3.left adds 10 on
            // x, and links it to this enemy, the offset and the current OnDeath delegate.
            GameObject shield = Pool.Animate(Pool.Name(Pool.Objects.BossShield), transform.position - Vector3.left * 10);
            shield.SetActive(true);
            shield.GetComponent<BossShield>().Init(this, shieldOffset, OnDeath);
        }

        // Resets per-life state so a pooled enemy reused after Death can move, die and run its
        // boss sequence again.
        _isWaitingForPlayerToRevive = false;
        iDeath = null;
        maxHealth *= HealthMultiplier;
        Damage *= DamageMultiplier;
        Health = maxHealth;
        if(HealthBar != null)
        {
            HealthBar.Value = Health / maxHealth;
        }

        // Bosses take the coin animation GUI for the payout in Death, show the boss banner and
        // loop the level pattern until OnDisable stops it. They also block booster spawning until
        // the boss dies.
        if (Type == enemyType.bossEnemy)
        {
            coinsEmiter = RaceLogic.instance.guiLogic.GetCoinsAnimationGUI();
            RaceLogic.instance.guiLogic.ShowAnimBoss();
            LevelGenerator.SetLoopPattern(true);
            OffRevive();
        }
        // Cached for Death, which positions it for the coin animation.
        tr = transform;
    }

    private void OnDisable()
    {
        // Reverses the scaling from OnEnable: maxHealth 100 with multiplier 1.5 is 150 while
        // active and 100 again here.
        maxHealth /= HealthMultiplier;
        Damage /= DamageMultiplier;
        
        
        if (Type == enemyType.bossEnemy)
        {
            try
            {
                LevelGenerator.SetLoopPattern(false);
                if (isFinalBoss)
                {
                    // The final boss leaves a FluffyToPick prefab from Resources at its position;
                    // exceptions from this block or the loop reset are caught, so disabling
                    // carries on.
                    UnityEngine.Object obj = Resources.Load("FluffyToPick");
                    Instantiate(obj, transform.position, Quaternion.identity);
                }
            }
            catch (Exception) { }
        }
    }
    public static event DelayDelegate DelayEvent;
    private float delay;
	void Update () 
	{
        if(Type == enemyType.bossEnemy)
        {
            // Keyboard shortcuts for bosses: M ends the revive wait and N starts the hide
            // sequence.
            if (Input.GetKeyDown(KeyCode.M))
            {
                _isWaitingForPlayerToRevive = false;
            }

            if(Input.GetKeyDown(KeyCode.N))
            {
                HideTillRevive();
            }
        }

        // Once the race is finished, no movement happens.
        if (RaceLogic.instance.RaceIsFinished) return;

        Move();

        delay = Time.realtimeSinceStartup;
        if (DelayEvent != null)
        {
            DelayEvent(Time.realtimeSinceStartup - delay);
        }
    }
    /// <summary>
    /// Target x on the previous boss frame, used to measure how far the target moved.
    /// </summary>
    private float lastPos;
    /// <summary>
    /// Set once the boss first comes within 50 units of its target, and never cleared afterwards.
    /// </summary>
    private bool isCatch;
    /// <summary>
    /// While set, Move does nothing and the hide coroutine holds the boss away.
    /// </summary>
    bool _isWaitingForPlayerToRevive;
	public void Move() 
	{
		if(Body == null || _isWaitingForPlayerToRevive) return;
        // A boss waits until it is at most 50 units ahead of the target, then moves by exactly the
        // target's x change each frame, which keeps the gap fixed. With the boss at 140 and the
        // target at 100, lastPos latches to 100; if the target then reaches 103, Speed is 3 and
        // the boss moves 3.
        if (Type == enemyType.bossEnemy)
        {
            if (Target == null) return;

            if (transform.position.x - Target.transform.position.x > 50 && !isCatch)
            {
                return;
            }
            else if (transform.position.x - Target.transform.position.x <= 50 && !isCatch)
            {
                isCatch = true;
                lastPos = Target.transform.position.x;
            }
            Speed = Target.transform.position.x - lastPos;
                transform.position += new Vector3(Speed * 1f, 0);        //Boss speed depends on player speed
                lastPos = Target.transform.position.x;
        }
        else
        {
            // Other enemies set only the horizontal velocity and keep the vertical part the
            // physics engine already has.
            Vector2 tmpSpeed = new Vector2(Speed, Body.velocity.y);
            Body.velocity = tmpSpeed;
        }
	}
    

    
    #region Damage Action

    public void AddDamage(DamageInfo info)
    {
        // Hits on an enemy already at or below zero health are ignored, so the kill counting below
        // never repeats.
        if (Health <= 0) return;
        // Подсчет эффективности скилла из запаса здоровья у босса за один удар
        if (info._type == DamageInfo.Type.skill && Type == enemyType.bossEnemy)
        {
            // Skill hits on bosses are cut by the resistance percentage: with 95 the factor is
            // 0.05, so a 200 skill hit removes 10 health.
            var skillDmg = 1f - skillDamageResistance * 0.01f;
            Health -= (info.dmg * skillDmg);
        }
        else
        Health -= info.dmg;

        if (HealthBar != null)
        {
            HealthBar.Value = Health / maxHealth;
        }

        // On the killing hit, only the first counter slot whose current achievement matches entry
        // 12 is bumped. Three achievement counters follow, then Death runs.
        if (Health <= 0)
        {
            if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[12].Name)
            {
                Progress.achievements.CounterAch1 += 1;
            }
            else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[12].Name)
            {
                Progress.achievements.CounterAch2 += 1;
            }

            else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[12].Name)
            {
                Progress.achievements.CounterAch3 += 1;
            }
            Progress.achievements.Shooter.IncreaseCounter(1f); //achievement update
            Progress.achievements.Sniper.IncreaseCounter(1f); //achievement update
            Progress.achievements.Exterminator.IncreaseCounter(1f); //achievement update
            Death();
        }
    }
    #endregion

    #region Collisions
    void OnCollisionEnter2D(Collision2D coll)
    {
        // Bosses pass the contact to the car's or player's BossCollision. Other enemies wound it
        // by their Damage, passed negated, unless the other object is on layer 9, and die either
        // way.
        if (coll.gameObject.CompareTag(carMain))
        {
            if (Type == enemyType.bossEnemy)
            {
                RaceLogic.instance.car.BossCollision(this);
            }
            else
            {
                if(coll.gameObject.layer != 9)
                RaceLogic.instance.car.Wound(-Damage);
                Death();
            }
        }
        else if (coll.gameObject.CompareTag(player))
        {
            if (Type == enemyType.bossEnemy)
            {
                RaceLogic.instance.player.BossCollision(this);
            }
            else
            {
                if (coll.gameObject.layer != 9)
                    RaceLogic.instance.player.Wound(-Damage);
                Death();
            }
        }
    }
    #endregion

    //Actions for racing canvas
    
   public void OffRevive()
    {
        // Called when a boss appears: stops booster spawning and lets the race logic re-check
        // revive availability.
        RaceLogic.instance.canSpawnBoosters = false;
        RaceLogic.instance.CheckRevive();
    }

    public void OnRevive()
    {
        // Called when a boss dies: allows revive and booster spawning again.
        RaceLogic.instance.canRevive = true;
        RaceLogic.instance.canSpawnBoosters = true;
        RaceLogic.instance.CheckRevive();
    }

	public void DeathFromHelicopter()
	{
		// Calls on an inactive object are ignored. Regular enemies die, while a boss retreats
		// until the player has a car again.
		if (gameObject.activeSelf == false) return;
		
		if (Type != enemyType.bossEnemy)
		{
			Death();
		}
		else
		{
			HideTillRevive();	
		}
	}

	public void OnCarRevive()
	{
		_isWaitingForPlayerToRevive = false;
	}

	private void HideTillRevive()
	{
		// Freezes Move through the flag, registers OnCarRevive with the race logic so the flag can
		// be cleared, and starts the retreat animation.
		_isWaitingForPlayerToRevive = true;
		RaceLogic.instance.WaitForPlayerToPickCar(OnCarRevive);
		StartCoroutine(HideBossTillRevive());
	}

	/// <summary>
	/// Disables child guns, then over 2 seconds slides the boss from its current gap to 150 units
	/// ahead of the target at a fixed height. It holds there until the wait flag clears, slides
	/// back to the first gap over 2 seconds and re-enables the guns. Target must be set throughout;
	/// with a first gap of 30, the gap is 90 halfway through the first slide.
	/// </summary>
	private IEnumerator HideBossTillRevive()
	{
		var guns = GetComponentsInChildren<EnemyGun>();

		var basePosY = transform.position.y;
		for (var i = 0; i < guns.Length; i++)
		{
			var gun = guns[i];
			gun.EnableThisGun(false);
		}

		var distance = 150f;
		var animTime = 2f;
		var initDistance = transform.position.x - Target.transform.position.x;
		var lerpedDistance = initDistance;

		for (var elapsedTime = 0f; elapsedTime < animTime; elapsedTime += Time.deltaTime)
		{
			var t = elapsedTime / animTime;
			lerpedDistance = Mathf.Lerp(initDistance, distance, t);
			transform.position = new Vector3(Target.transform.position.x + lerpedDistance, basePosY);
			yield return null;
		}

		while (_isWaitingForPlayerToRevive)
		{
			yield return null;
		}

		for (var elapsedTime = 0f; elapsedTime < animTime; elapsedTime += Time.deltaTime)
		{
			var t = elapsedTime / animTime;
			lerpedDistance = Mathf.Lerp(distance, initDistance, t);
			transform.position = new Vector3(Target.transform.position.x + lerpedDistance, basePosY);
			yield return null;
		}
		
		for (var i = 0; i < guns.Length; i++)
		{
			var gun = guns[i];
			gun.EnableThisGun(true);
		}
	}

    Transform tr;

    CoinsAnimationGUI coinsEmiter;
    
    /// <summary>
    /// Holds the running boss death coroutine; non-null means the sequence has started, so repeated
    /// Death calls do not start another.
    /// </summary>
    IEnumerator iDeath;

    /// <summary>
    /// Hides the bar and disables guns. Every 0.2 seconds, for about 3 seconds, it plays an
    /// explosion at a random child transform, with scraps if the ObjectType lists any, and finally
    /// runs the callback.
    /// </summary>
    IEnumerator IDeathBoss(System.Action callback)
    {
        // disable ui
        if (HealthBar != null)
            HealthBar.gameObject.SetActive(false);

        var guns = GetComponentsInChildren<EnemyGun>();
		Array.ForEach(guns, g => g.enabled = false);
        var ts = GetComponentsInChildren<Transform>();
        var type = GetComponent<ObjectType>();

        // Explosions only play if allRenderers was filled, which happens when the health bar was
        // built.
        if (allRenderers != null && allRenderers.Length > 0)
        {
            var explosionTime = 3f;
            var step = 0.2f;
            while (explosionTime > 0)
            {
                var randTs = ts[UnityEngine.Random.Range(0, ts.Length)];

                Audio.PlayAction(Audio.Action.OnBombExplosion);
                Pool.Animate(Pool.Particles.rocketExplosion, randTs);
                if (type != null && type.bossScraps.Count > 0)
                    PoolScrapsDynamic.SpawnScrapsWithForce(randTs.position, type.bossScraps.ToArray());
                
                explosionTime -= step;
                
                yield return Utilities.WaitForRealSeconds(step);
            }
        }

        if (callback != null)
            callback();
    }

    /// <summary>
    ///Death emenies;
    /// </summary>
    public void Death(bool forceDeath = false)
    {


        // Counts toward achievement entry 13 only for that named object; this runs on every call,
        // before the boss branch.
        if (name == "Obs_Alien_05")
        {
            if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[13].Name)
            {
                Progress.achievements.CounterAch1 += 1;
            }

            else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[13].Name)
            {
                Progress.achievements.CounterAch2 += 1;
            }

            else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[13].Name)
            {
                Progress.achievements.CounterAch3 += 1;
            }
        }




        // A boss's first unforced death starts the explosion sequence once and returns, and the
        // sequence calls Death(true) to finish. Every other call stops here if the object is
        // already inactive, so an enemy is never processed twice.
        if (!forceDeath &&  Type ==  enemyType.bossEnemy)
        {
            
                if (iDeath == null)
                {
                iDeath = IDeathBoss(() => Death(true));
                    StartCoroutine(iDeath);
                }
            

            return;
            
        }
        else
        {
            if (gameObject.activeSelf == false) return;
        }



        if (Type == enemyType.bossEnemy)
        {
            // A higher boss number replaces the stored record and resets daysOnBoss.
            if (numberOfBoss > Progress.statistics.maxBossKilled)
            {
                Progress.statistics.maxBossKilled = numberOfBoss;
                Progress.statistics.daysOnBoss = 0;
            }
            
            OnRevive();
        }

        // Range(0, 100) yields 0 to 99, so values below 20 give a regular kill a 20 percent chance
        // of a shout.
        int chance = 20;
        int random = UnityEngine.Random.Range(0,100);
        
        if(Type != enemyType.bossEnemy && random < chance)
            {
                RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.KillEnemy);
            }
        if (OnDeath != null) OnDeath(); //For boosters limits
        // Hides the bar and drops the reference so the next enable builds a fresh one.
        if (healthBar != null)
        {
            healthBar.gameObject.SetActive(false);
            healthBar = null;
        }

		// Names containing tutorial, in any letter case, skip the booster count check.
		if (name.ToLower().IndexOf("tutorial") == -1)
		{
			BoostersManager.instance.CheckNumbers(Type);
		}
        // Deactivating runs OnDisable, which divides the multipliers back out; for bosses it also
        // stops the loop and may spawn FluffyToPick.
        gameObject.SetActive(false);
        Audio.PlayAction(DestroySound);

        if (Type == enemyType.bossEnemy)
        {
            RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.KillSentinel);
            if (isLastBossOnLevel)
            {
                RaceLogic.instance.OnLevelFinished();
            }
            SetBossKilledAchievementProgress();
            // Coins are paid only when BossLevel exceeds the stored bossesKilled, which is then
            // raised to it.
            if (Progress.statistics.bossesKilled < BossLevel)
            {
                Progress.statistics.bossesKilled = BossLevel;
                    if (coinsEmiter != null)
                    {
                        // Moves the cached transform to the boss's screen position and uses it as
                        // the start point of a coin animation worth Price.
                        tr.position = Camera.main.WorldToScreenPoint(transform.position);
                        coinsEmiter.shake = false;
						coinsEmiter.pointA = tr;
                        coinsEmiter.Setup(Price, true);
                    }
                
            }
            Audio.PlayAction(Audio.Action.OnBobKillBoss);
        }
        else
        {
            // Regular enemies pay Price as enemy coins.
            RaceLogic.Collect(CollectibleItem.Type.EnemyCoins, Price);
        }
    }

    /// <summary>
    /// Maps BossLevel 1 to 5 to its own achievement counter and to entries 14 to 18, bumping the
    /// first matching counter slot. Any other level throws, which ends Death before the
    /// bosses-killed check, the coin payout and the kill sound.
    /// </summary>
    private void SetBossKilledAchievementProgress()
    {
        switch (BossLevel)
        {
            case 1:
                Progress.achievements.Strongman.SetCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[14].Name)
                {
                    Progress.achievements.CounterAch1 += 1;
                }

                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[14].Name)
                {
                    Progress.achievements.CounterAch2 += 1;
                }

                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[14].Name)
                {
                    Progress.achievements.CounterAch3 += 1;
                }

                break;
            case 2:
                Progress.achievements.Valiant.SetCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[15].Name)
                {
                    Progress.achievements.CounterAch1 += 1;
                }

                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[15].Name)
                {
                    Progress.achievements.CounterAch2 += 1;
                }

                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[15].Name)
                {
                    Progress.achievements.CounterAch3 += 1;
                }

                break;
            case 3:
                Progress.achievements.Unstoppable.SetCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[16].Name)
                {
                    Progress.achievements.CounterAch1 += 1;
                }

                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[16].Name)
                {
                    Progress.achievements.CounterAch2 += 1;
                }

                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[16].Name)
                {
                    Progress.achievements.CounterAch3 += 1;
                }

                break;
            case 4:
                Progress.achievements.Decuman.SetCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[17].Name)
                {
                    Progress.achievements.CounterAch1 += 1;
                }

                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[17].Name)
                {
                    Progress.achievements.CounterAch2 += 1;
                }

                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[17].Name)
                {
                    Progress.achievements.CounterAch3 += 1;
                }
                break;
            case 5:
                Progress.achievements.Juggernaut.SetCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[18].Name)
                {
                    Progress.achievements.CounterAch1 += 1;
                }

                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[18].Name)
                {
                    Progress.achievements.CounterAch2 += 1;
                }

                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[18].Name)
                {
                    Progress.achievements.CounterAch3 += 1;
                }
                break;
            default:
                throw new Exception("Boss with BOSSLEVEL" + BossLevel + " not needed for achievement");
        }
    }
}
