/*
 * Decides when bonus pickups appear during a race. Enemy kills reported through CheckNumbers raise
 * per-type counters in Progress.game, and reaching the level's threshold calls SpawnBooster.
 * SpawnBooster either drops a restore or turbo pickup ahead of the car or, while the car already
 * runs a booster, queues one pending booster that a coroutine spawns later. Separately, Update can
 * drop a single revive pickup when the car's health falls below 30 percent, if OnEnable armed that
 * check. Pickup positions come from raycasts to the ground ahead of the car.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostersManager : MonoBehaviour
{
    //////////////////////////////////////////////////////////////
    //Public
    //////////////////////////////////////////////////////////////

    public bool _canSpawnRevive = true;
    private bool _needToCheckForLoser;
    public bool playerTookRevive;
    /// <summary>
    /// Kill thresholds per level number, indexed from Level1; MaxStaticEnemies and MaxMovingEnemies
    /// read them.
    /// </summary>
    private int[] maxStaticEnemies = new[] {5, 8, 10, 12};

    private int[] maxMovingEnemies = new[] {10, 17, 20, 23};

    /// <summary>
    /// Days the player must spend on a boss before the revive check arms, keyed by that boss's
    /// number as text.
    /// </summary>
    private Dictionary<string, int> daysPerBossForRevive = new Dictionary<string, int>
    {
        {"1", 5},
        {"2", 10},
        {"3", 10},
        {"4", 10},
        {"5", 10},
        {"6", 10},
    }; 
    /// <summary>
    /// Offset of pickups from the car: x is added to the car's x, and y is added above the ground
    /// hit.
    /// </summary>
    public Vector2 DeltaPos = new Vector2(100, 25.0f);
    [Space(10)]
    public int SpawnedRevive;
    public int SpawnedTurbo;
    public int SpawnedRestore;
    private float percentOfHealthToSpawnRevive = 0.3f;
    //////////////////////////////////////////////////////////////
    //Singletone
    //////////////////////////////////////////////////////////////

    private static BoostersManager p_instance;

    /// <summary>
    /// Returns the first BoostersManager found in the scene, or creates a new GameObject carrying
    /// one when none exists, and caches it.
    /// </summary>
    public static BoostersManager instance
    {
        get
        {
            if (p_instance == null)
            {
                p_instance = FindObjectOfType<BoostersManager>();
                if (p_instance == null)
                {
                    var address = new GameObject("BoostersManager");
                    p_instance = address.AddComponent<BoostersManager>();
                }
            }

            return p_instance;
        }
    }
    
    public enum BoosterType
    {
        Repair,
        Turbo
    }

    //////////////////////////////////////////////////////////////
    //Cached
    //////////////////////////////////////////////////////////////

    private Transform car;

    public Queue<BoosterType> boostersQueue = new Queue<BoosterType>();

    /// <summary>
    /// Fetched from RaceLogic on first use, and again whenever the cached reference compares equal
    /// to null, which for Unity objects includes destroyed ones.
    /// </summary>
    private Transform Car
    {
        get
        {
            if (car == null)
            {
                car = RaceLogic.instance.car.transform;
            }

            return car;
        }
        set { car = value; }
    }

    private CarController carController;

    private CarController CarController
    {
        get
        {
            if (carController == null)
            {
                carController = RaceLogic.instance.car;
            }

            return carController;
        }
        set { carController = value; }
    }

    //////////////////////////////////////////////////////////////
    //Public
    //////////////////////////////////////////////////////////////

    public static bool Init()
    {
        // Reading instance forces the lookup or creation, and Unity's implicit bool conversion
        // then reports whether the object exists.
        return instance;
    }

    /// <summary>
    /// Each enable resets the spawn cooldown, the revive flags, the static and running kill
    /// counters and any queued booster.
    /// </summary>
    void OnEnable()
    {
        _canSpawnRevive = true;
        canSpawn = true;
        playerTookRevive = false;
        // The low-health revive check is armed only when the player owns no revives and has spent
        // enough days on the current boss. When the table has no entry for the next boss, the
        // check stays off.
        int daysForRevive;
        _needToCheckForLoser = Progress.game.boostRevive <= 0 && daysPerBossForRevive.TryGetValue((Progress.statistics.maxBossKilled + 1).ToString(), out daysForRevive) && Progress.statistics.daysOnBoss >= daysForRevive;
        Progress.game.StaticEnemyesKilled = 0;
        Progress.game.RuningEnemyesKilled = 0;
        boostersQueue.Clear();
    }

    private int MaxStaticEnemies
    {
        get
        {
            // Split treats each character of "Level" as a separator. For "Level3" the last piece
            // is "3", so the property returns maxStaticEnemies[2], which is 10.
            string[] ms = Progress.game.activeLevel.Split("Level".ToCharArray());
            int result = Convert.ToInt32(ms[ms.Length - 1]);
            return maxStaticEnemies[result - 1];
        }
    }

    private int MaxMovingEnemies
    {
        get
        {
            string[] ms = Progress.game.activeLevel.Split("Level".ToCharArray());
            int result = Convert.ToInt32(ms[ms.Length - 1]);
            return maxMovingEnemies[result - 1];
        }
    }

    public void Update()
    {
        // Keys 1 to 3 and R trigger pickups directly, through the same paths as kills.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SpawnBooster(EnemyController.enemyType.staticEnemy);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SpawnBooster(EnemyController.enemyType.moveEnemy);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SpawnBooster(EnemyController.enemyType.flyEnemy);
        }
        
        if (Input.GetKeyDown(KeyCode.R))
        {
            SpawnRevive();
        }
        
        // The revive check runs only while OnEnable has armed it, no revive has been taken and the
        // check has not yet fired.
        if(!_needToCheckForLoser || playerTookRevive || !_canSpawnRevive) return;
        CheckForReviveSpawn();
        
    }

    private void CheckForReviveSpawn()
    {
        // Health is read as a fraction of the maximum from the car's health module. Below 0.3 a
        // revive spawns and _canSpawnRevive is cleared, so the check fires once.
        var enemyHP = RaceLogic.instance.car.HealthModule._Barrel.Value / RaceLogic.instance.car.HealthModule._Barrel.MaxValue;
        var playerHP = RaceLogic.instance.player.HealthModule._Barrel.Value / RaceLogic.instance.player.HealthModule._Barrel.MaxValue;
        if (enemyHP < percentOfHealthToSpawnRevive)
        {
            SpawnRevive();
            _canSpawnRevive = false;
        }
    }

    IEnumerator WaitForNextReviveSpawn()
    {
        yield return new WaitForSeconds(8.0f);
        _canSpawnRevive = true;
    }

    private void SpawnRevive()
    {
        Pool.Animate(Pool.Name(Pool.Objects.ReviveBonus), CheckPosition(), null);
        SpawnedRevive++;
    }


    /// <summary>
    /// Counters only grow here; SpawnBooster resets them when a pickup is placed or queued. A kill
    /// that lands during the cooldown therefore leaves the count at or above the threshold, and the
    /// next kill tries again.
    /// </summary>
    public void CheckNumbers(EnemyController.enemyType type)
    {
        if(Entrance.isTestLevel) return;
        switch (type)
        {
            case EnemyController.enemyType.staticEnemy:
                Progress.game.StaticEnemyesKilled++;
                if (Progress.game.StaticEnemyesKilled >= MaxStaticEnemies)
                {
                    SpawnBooster(type);
                    return;
                }

                break;
            case EnemyController.enemyType.moveEnemy:
                Progress.game.RuningEnemyesKilled++;
                if (Progress.game.RuningEnemyesKilled >= MaxMovingEnemies)
                {
                    SpawnBooster(type);
                    return;
                }
                break;
            case EnemyController.enemyType.flyEnemy:
                Progress.game.FlyingEnemyesKilled++;
                if (Progress.game.FlyingEnemyesKilled >= MaxFlyEnemies)
                {
                    SpawnBooster(type);
                    return;
                }
                break;
            default:
                break;
        }
    }

    private int MaxFlyEnemies = 10;
    private int AnimalEnemies;
    private int MaxBossesEnemies;
    private int BossesEnemies;

    bool canSpawn = true;

    private void SpawnBooster(EnemyController.enemyType type)
    {
        if (!CarController.Enabled || !RaceLogic.instance.player.IsInCar) return;
        // While the car already runs a booster, at most one booster waits in the queue: a
        // moving-enemy kill queues Turbo and any other type queues Repair. The static and running
        // counters restart either way, so kills made during a booster are not kept for later
        // beyond that one entry.
        if (RaceLogic.instance.car.currentBoostre != CarController.booster.none)
        {
            if (boostersQueue.Count == 0)
            {
                var typeBonus = BoosterType.Repair;
                if (type == EnemyController.enemyType.moveEnemy)
                    typeBonus = BoosterType.Turbo;
                boostersQueue.Enqueue(typeBonus);
                StartCoroutine(WaitForBoosterToEnd());
            }
            
            Progress.game.StaticEnemyesKilled = 0;
            Progress.game.RuningEnemyesKilled = 0;
            return;
        }
        
        // The 3-second cooldown starts before the switch, so a turbo blocked by canSpawnBoosters
        // still uses it up without resetting its counter.
        if(!canSpawn) return;
        StartCoroutine(WaitForDelay());
        switch (type)
        {
            case EnemyController.enemyType.staticEnemy:
                Pool.Animate(Pool.Name(Pool.Objects.RestoreBonus), CheckPosition(), null);
                SpawnedRestore++;
                Progress.game.StaticEnemyesKilled = 0;
                break;
            case EnemyController.enemyType.moveEnemy:
                if(!RaceLogic.instance.canSpawnBoosters) return;
                Pool.Animate(Pool.Name(Pool.Objects.TurboBonus), CheckPosition(), null);
                SpawnedTurbo++;
                Progress.game.RuningEnemyesKilled = 0;
                break;
            // Flying kills only restart their counter; no pickup is placed for them.
            case EnemyController.enemyType.flyEnemy:
                Progress.game.FlyingEnemyesKilled = 0;
                break;
        }
    }

    IEnumerator WaitForDelay()
    {
        canSpawn = false;
        yield return new WaitForSeconds(3.0f);
        canSpawn = true;
    }

    /// <summary>
    /// Waits frame by frame until the car has no booster and the cooldown is over. It then maps the
    /// queued kind back to the enemy type that yields it and goes through SpawnBooster again, so
    /// all its checks still apply.
    /// </summary>
    IEnumerator WaitForBoosterToEnd()
    {
        while (RaceLogic.instance.car.currentBoostre != CarController.booster.none || !canSpawn)
        {
            yield return null;
        }

        var typeOfEnemyToSpawn = boostersQueue.Dequeue();
        var enemyType = typeOfEnemyToSpawn == BoosterType.Repair ? EnemyController.enemyType.staticEnemy : EnemyController.enemyType.moveEnemy;
        SpawnBooster(enemyType);
    }



    //////////////////////////////////////////////////////////////
    //Other Functions
    //////////////////////////////////////////////////////////////

    public Vector2 CheckPosition()
    {
        RaycastHit2D hitInfo;
        // Casts up to 2000 units on the Ground layer from a point DeltaPos.x ahead of the car at
        // this manager's height, first upward, then downward if nothing is hit.
        hitInfo = Physics2D.Raycast(new Vector2(Car.position.x + DeltaPos.x, transform.position.y), Vector2.up, 2000,
            1 << LayerMask.NameToLayer("Ground"));
        float hitDelta = 0;
        if (hitInfo.collider != null)
        {
            var point = hitInfo.point;
            hitDelta = point.y;
        }
        else
        {
            hitInfo = Physics2D.Raycast(new Vector2(Car.position.x + DeltaPos.x, transform.position.y), -Vector2.up,
                2000, 1 << LayerMask.NameToLayer("Ground"));
            if (hitInfo.collider != null)
            {
                hitDelta = hitInfo.point.y;
            }
        }

        // With the car at x 40, DeltaPos (100, 25) and the ground hit at y -3, the pickup goes to
        // (140, 22). When neither ray hits, the ground height is taken as 0.
        var result = new Vector2(Car.position.x + DeltaPos.x, hitDelta + DeltaPos.y);
        return result;
    }
}
