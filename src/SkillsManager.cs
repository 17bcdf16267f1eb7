/*
 * Runs the special skills a player can trigger during a race, each keyed by a suit name. Init
 * fills the name-to-action table and clears the static flags, and must run before MakeSkill, which
 * looks the name up, runs the action and reports the matching skill type to RaceLogic. Most skills
 * spawn pooled objects near the car and start a coroutine that sends the remaining share of the
 * skill's time to RaceLogic.UpdateSkillTime each frame, then sends -1 when it ends. The public
 * static flags let other code see whether double coins, double revive or pepper missiles are
 * active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class SkillsManager : MonoBehaviour
{

    /// <summary>
    /// Empty until FillDictionary runs; the indexer in MakeSkill throws KeyNotFoundException for
    /// any name not added there.
    /// </summary>
    private Dictionary<string, System.Action> _skillsDictionary = new Dictionary<string, System.Action>();
    private static SkillsManager _instance;
    private Transform _owner;
    public Transform tmp;

    #region  Drones
    [Header("Drones")]
    [SerializeField] private GameObject _dronePrefab;
    #endregion

    #region AirStrike
    [Header("Air strike")]
    [SerializeField] private GameObject _warplanePrefab;
    [SerializeField] private GameObject _airStrikeRocketPrefab;
    [SerializeField] private int _countOfRockets = 0;
    [SerializeField] private float _rocketsDelay = 0f;
    [SerializeField] private float _rocketsSpawnHeightOffset = 0f;
    #endregion

    #region Thunderstorm
    [Header("Storm")]
    [SerializeField] private GameObject _stormCloudPrefab;
    #endregion

    #region PepperMissiles
    [Header("PepperMissiles")]
    [SerializeField] private float _timeNeededForPepperMissiles = 0f;
    [SerializeField] private GameObject _pepperRocketPrefab;
    #endregion

    #region Ball Fall
    [Header("Ball Fall")]
    [SerializeField] private float _countOfBalls = 0f;
    [SerializeField] private float _ballsDelay = 0f;
    [SerializeField] private float _ballThrowPower = 0f;
    #endregion

    #region Double coins
    [Header("Double coins")]
    [SerializeField] private float _timeNeededForDoubleCoins = 0f;
    #endregion

    #region Double revive
    [Header("Double revive")]
    public static bool IsDoubleReviveActive = false;
    #endregion

    public static bool IsDoubleCoinsActive = false;
    public static bool IsPepperMissilesActive = false;

    [SerializeField] private float _timeNeededForDrones;
    [SerializeField] private float _timeNeededForStormCloud;

    /// <summary>
    /// Lazy singleton: the first access instantiates the "SkillsManager" prefab from Resources and
    /// caches its component, and later accesses return that cached component.
    /// </summary>
    public static SkillsManager instance
    {
        get
        {
            if (_instance == null)
            {
                var skillRoot = Instantiate(Resources.Load("SkillsManager")) as GameObject;

                _instance = skillRoot.GetComponent<SkillsManager>();
            }

            return _instance;
        }
    }

    public Transform owner
    {
        // Cached on first use from RaceLogic's car; every skill spawns and aims relative to this
        // transform.
        get
        {
            if (_owner == null) _owner = (RaceLogic.instance.car).transform;

            return _owner;
        }
    }

    /// <summary>
    /// F1 to F7 go through MakeSkill, so they follow the same race-finished check and reporting as
    /// any other caller.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
            MakeSkill("BoyScout");

        if (Input.GetKeyDown(KeyCode.F2))
            MakeSkill("UltraForce");

        if (Input.GetKeyDown(KeyCode.F3))
            MakeSkill("Punk");

        if (Input.GetKeyDown(KeyCode.F4))
            MakeSkill("Amigo");

        if (Input.GetKeyDown(KeyCode.F5))
            MakeSkill("Tank");

        if (Input.GetKeyDown(KeyCode.F6))
            MakeSkill("Afro");

        if (Input.GetKeyDown(KeyCode.F7))
            MakeSkill("Rasta");
    }

    /// <summary>
    /// Static fields keep their values from earlier races, so the three flags are cleared here
    /// together with the table refill.
    /// </summary>
    public void Init()
    {
        FillDictionary();

        IsDoubleCoinsActive = false;
        IsDoubleReviveActive = false;
        IsPepperMissilesActive = false;
    }

    private void FillDictionary()
    {
        // Clearing first lets Init run more than once, since Dictionary.Add throws on a key that
        // is already present.
        _skillsDictionary.Clear();

        _skillsDictionary.Add("UltraForce", MakeAirStrike);
        _skillsDictionary.Add("Punk", MakeThunderStorm);
        _skillsDictionary.Add("Tank", MakeBallFall);
        _skillsDictionary.Add("Afro", MakeDoubleCoins);
        _skillsDictionary.Add("Rasta", MakeDoubleRevive);
        _skillsDictionary.Add("BoyScout", MakeDrones);
        _skillsDictionary.Add("Amigo", MakePepperMissiles);
    }

    #region SKILLS

    private void MakePepperMissiles()
    {
        StartCoroutine(PepperMissilesCycle());
        StartCoroutine(PepperMissilesCycle());
    }

    /// <summary>
    /// Reports 1 - elapsed/total: with a 10 s duration, 2.5 s in gives 0.75. Leaving the car or a
    /// finished race clears the flag and exits without sending -1.
    /// </summary>
    private IEnumerator PepperMissilesCycle()
    {
        float timePoint = 0;

        IsPepperMissilesActive = true;

        while (timePoint < _timeNeededForPepperMissiles)
        {
            if (RaceLogic.instance.RaceIsFinished || !RaceLogic.instance.player.IsInCar)
            {
                IsPepperMissilesActive = false;

                yield break;
            }

            // Time is added after reporting, so the first frame always reports 1.
            RaceLogic.instance.UpdateSkillTime(1 - timePoint / _timeNeededForPepperMissiles, "Pepper");

            timePoint += Time.deltaTime;

            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "Pepper");

        IsPepperMissilesActive = false;
    }
    
    private void MakeAirStrike()
    {
        StartCoroutine(RocketStrikeCycle());
    }

    private IEnumerator RocketStrikeCycle()
    {
        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.AirStrike);

        var warplane = NewPool.instance.Get(NewPool.WarPlane);

        warplane.transform.position = new Vector3(0, 0, 1);
        warplane.transform.rotation = Quaternion.identity;

        // Example: 5 rockets with a 0.4 s delay give 5 * 0.4 + 1 = 3 s, the extra second covering
        // the wait after the last rocket before the shake stops.
        var time = _countOfRockets * _rocketsDelay + 1;

        // Runs as its own coroutine, so the countdown goes on even if this loop exits early.
        StartCoroutine(WaitForAirStrike(time));

        // With worldPositionStays false, the (0, 0, 1) set above becomes a local offset from the
        // camera, so the plane moves with the view.
        warplane.transform.SetParent(Camera.main.transform, false);
        warplane.SetActive(true);

        for (int i = 0; i < _countOfRockets; i++)
        {
            if (RaceLogic.instance.RaceIsFinished || !RaceLogic.instance.player.IsInCar)
            {
                // An early exit skips the plane deactivation below, so the plane and the shake are
                // stopped here.
                warplane.gameObject.SetActive(false);
                CarFollow.instance.shake.StopShake();

                yield break;
            }

            yield return new WaitForSeconds(_rocketsDelay);

            CarFollow.instance.shake.StartShake();

            var offset = new Vector3(Random.Range(-10, -10), _rocketsSpawnHeightOffset);

            var rocket = NewPool.instance.Get(NewPool.AirStrikeRocketName);

            // Each rocket starts above the car by _rocketsSpawnHeightOffset and is given the car
            // to act on through Init.
            rocket.transform.position = owner.position + offset;

            rocket.SetActive(true);

            rocket.GetComponent<AirStrikeRocket>().Init(owner);
        }

        warplane.gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        CarFollow.instance.shake.StopShake();
    }

    /// <summary>
    /// Subtracts before reporting, so the first value is just under 1 and the last can fall to or
    /// below 0 before -1 is sent.
    /// </summary>
    private IEnumerator WaitForAirStrike(float totalTime)
    {
        float timeLeft = totalTime;

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            RaceLogic.instance.UpdateSkillTime(timeLeft / totalTime, "AirStrike");

            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "AirStrike");
    }

    private void MakeDrones()
    {
        // Both drones start 30 units toward negative x from the car with its rotation;
        // currentLifeTime is set to 0 and π/2 (about 1.571), so they begin from different values.
        for (int i = 0; i < 2; i++)
        {
            var dg = NewPool.instance.Get(NewPool.Drone);
            dg.transform.position = owner.transform.position + new Vector3(-30f, 0f);
            dg.transform.rotation = owner.transform.rotation;

            dg.gameObject.SetActive(true);
            var drone = dg.GetComponent<Drone>();

            drone.Init(owner, _timeNeededForDrones);
            drone.currentLifeTime = i * Mathf.PI * 0.5f;
        }
        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Drones);

        StartCoroutine(WaitForDrones());
    }

    /// <summary>
    /// Unlike the pepper and rocket loops, this countdown does not check for a finished race or an
    /// empty car and runs its full duration.
    /// </summary>
    private IEnumerator WaitForDrones()
    {
        float timePoint = 0;

        while (timePoint < _timeNeededForDrones)
        {
            RaceLogic.instance.UpdateSkillTime(1 - timePoint / _timeNeededForDrones, "Drones");

            timePoint += Time.deltaTime;

            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "Drones");
    }
    
    /// <summary>
    /// Has no timer; within this class the flag is cleared only by Init.
    /// </summary>
    private void MakeDoubleRevive()
    {
        IsDoubleReviveActive = true;
    }
    
    private void MakeDoubleCoins()
    {
        StartCoroutine(DoubleCoinsCycle());
    }

    /// <summary>
    /// Time advances only while the flag is true, and the flag is set true whenever the player is
    /// in the car. Example: 20 s of double coins with 3 s spent out of the car at 5 s pauses at
    /// 0.75 and ends 23 s after the start.
    /// </summary>
    private IEnumerator DoubleCoinsCycle()
    {
        float timePoint = 0;

        IsDoubleCoinsActive = true;

        while (timePoint < _timeNeededForDoubleCoins)
        {
            if (RaceLogic.instance.RaceIsFinished || !RaceLogic.instance.player.IsInCar) IsDoubleCoinsActive = false;
            if (RaceLogic.instance.player.IsInCar) IsDoubleCoinsActive = true;

            // A finished race ends the loop at once, without sending -1 and without the flag reset
            // below.
            if (RaceLogic.instance.RaceIsFinished) yield break;

            if (IsDoubleCoinsActive)
            {
                RaceLogic.instance.UpdateSkillTime(1 - timePoint / _timeNeededForDoubleCoins, "DoubleCoins");
                timePoint += Time.deltaTime;
            }

            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "DoubleCoins");

        IsDoubleCoinsActive = false;
    }
        
    private void MakeBallFall()
    {
        StartCoroutine(SpawnBallsAsync());
    }
    
    /// <summary>
    /// Two rounds 0.25 s apart, each with its own countdown and spawn loop, so 2 * _countOfBalls
    /// balls are spawned in all.
    /// </summary>
    private IEnumerator SpawnBallsAsync()
    {
        for (int i = 0; i < 2; i++)
        {
            StartCoroutine(WaitForBalls());

            StartCoroutine(SpawnBalls());

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Fixed at 2 s whatever the ball count; the two overlapping countdowns report under the same
    /// "FallBall" tag.
    /// </summary>
    private IEnumerator WaitForBalls()
    {
        float totalTime = 2f;
        float timeLeft = totalTime;

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            RaceLogic.instance.UpdateSkillTime(timeLeft / totalTime, "FallBall");

            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "FallBall");
    }

    private IEnumerator SpawnBalls()
    {
        // _countOfBalls is a float, so a value of 3.5 lets i run 0 to 3, giving 4 balls per round.
        for (int i = 0; i < _countOfBalls; i++)
        {
            if (RaceLogic.instance.RaceIsFinished || !RaceLogic.instance.player.IsInCar) yield break;

            // Spreads the delay by ±20%: a _ballsDelay of 0.5 gives 0.4 to 0.6 s.
            float ballDelay = Random.Range(0.8f, 1.2f) * _ballsDelay;

            yield return new WaitForSeconds(ballDelay);

            var offset = new Vector3(Random.Range(-10, -10), _rocketsSpawnHeightOffset);

            // Balls are loaded and instantiated from Resources on every spawn rather than taken
            // from NewPool.
            var fallingball = Instantiate(Resources.Load("FallingBall")) as GameObject;

            fallingball.transform.position = owner.position + offset;

            fallingball.SetActive(true);

            fallingball.GetComponent<FallingBall>().Init(owner);
        }
    }
    
    private void MakeThunderStorm()
    {
        Audio.PlayAction(Audio.Action.PlayStorm);

        var stormCloud = NewPool.instance.Get(NewPool.StormCloud);

        stormCloud.gameObject.SetActive(true);
        // The cloud starts 40 units along x and 70 units above the car.
        stormCloud.transform.position = new Vector3(owner.position.x + 40f, owner.position.y + 70f);
        stormCloud.transform.rotation = Quaternion.identity;

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Storm);

        StartCoroutine(WaitForThunderstorm());
    }

    private IEnumerator WaitForThunderstorm()
    {
        float timePoint = 0;

        // Like the drone countdown, this runs its full duration with no race or car check.
        while (timePoint < _timeNeededForStormCloud)
        {
            RaceLogic.instance.UpdateSkillTime(1 - timePoint / _timeNeededForStormCloud, "Thunderstorm");

            timePoint += Time.deltaTime;
            yield return 0;
        }

        RaceLogic.instance.UpdateSkillTime(-1f, "Thunderstorm");
    }

    #endregion

    /// <summary>
    /// After the race finishes, calls are ignored; otherwise the action runs first and then the
    /// mapped skill type is reported.
    /// </summary>
    public void MakeSkill(string type)
    {
        if (RaceLogic.instance.RaceIsFinished) return;
        
        _skillsDictionary[type].Invoke();
        RaceLogic.instance.OnSkillUsed(GetSkillTypeBySuitName(type));
    }

    /// <summary>
    /// Returns the same labels the coroutines send to UpdateSkillTime; the empty-string default is
    /// not reached from MakeSkill, since an unknown name makes the dictionary lookup throw first.
    /// </summary>
    private string GetSkillTypeBySuitName(string type)
    {
        switch (type)
        {
            case "UltraForce": return "AirStrike";
            case "Punk": return "Thunderstorm";
            case "Tank": return "FallBall";
            case "Afro": return "DoubleCoins";
            case "Rasta": return "DoubleRevive";
            case "BoyScout": return "Drones";
            case "Amigo": return "Pepper";
            default: return string.Empty;
        }
    }

}
