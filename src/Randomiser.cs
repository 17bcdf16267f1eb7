/*
 * Spawns an effect around the owner from the NewPool pool: two drones, a warplane air strike of
 * rockets, or a storm cloud. Each choice has the player shout and then deactivates this object.
 * The air strike runs as a coroutine and deactivates the object only after every rocket has been
 * spawned, so the object stays alive for the whole strike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Randomiser : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer _myMeshRenderer;
    private Transform _owner;
    private bool isActive = false;


    #region Weapons 
    [Header("Drones")]
    [SerializeField]
    private GameObject _dronePrefab;

    [Header("Air strike")]
    [SerializeField]
    private GameObject _warplanePrefab;

    [SerializeField]
    private GameObject _airStrikeRocketPrefab;
    [SerializeField]
    private int _countOfRockets;
    [SerializeField]
    private float _rocketsDelay;
    [SerializeField]
    private float _rocketsSpawnHeightOffset;

    [Header("Storm")]
    [SerializeField]
    private GameObject _stormCloudPrefab;
    #endregion

    private List<System.Action> spawners = new List<System.Action>();

    void OnEnable()
    {

    }

    void OnDisable()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {

    }

    private void SpawnBooster()
    {
    }

    private void SpawnDrones()
    {
        for (int i = 0; i < 2; i++)
        {
            GameObject temp = NewPool.instance.Get(NewPool.Drone);
            // Both drones start 30 units behind the owner on x, with the owner's rotation.
            temp.transform.position = _owner.transform.position + new Vector3(-30, 0);
            temp.transform.rotation = _owner.transform.rotation;
            temp.gameObject.SetActive(true);
            Drone tempScr = temp.GetComponent<Drone>();

            // The second drone's clock starts at π/2 (about 1.571), so it is at a different point
            // of the same path and also reaches lifeTime that much sooner.
            tempScr.currentLifeTime = i * Mathf.PI * 0.5f;
        }

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Drones);
        gameObject.SetActive(false);
    }

    private void SpawnAirStrike()
    {
        StartCoroutine(RocketStrikeCycle());
    }

    IEnumerator RocketStrikeCycle()
    {
        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.AirStrike);
        GameObject warplane = NewPool.instance.Get(NewPool.WarPlane);
        warplane.transform.position = new Vector3(0, 0, 1);
        warplane.transform.rotation = Quaternion.identity;
        // With worldPositionStays false, (0,0,1) becomes a local offset, so the plane stays one
        // unit in front of the camera as the camera moves.
        warplane.transform.SetParent(Camera.main.transform, false);
        warplane.SetActive(true);


        for (int i = 0; i < _countOfRockets; i++)
        {
            // The wait comes before each rocket, so the strike lasts _countOfRockets ×
            // _rocketsDelay seconds; for example, 5 rockets at 0.4 s take 2 s.
            yield return new WaitForSeconds(_rocketsDelay);
            CarFollow.instance.shake.StartShake();
            Vector3 offset = new Vector3(Random.Range(-10, -10), _rocketsSpawnHeightOffset);
            GameObject airStrike = NewPool.instance.Get(NewPool.AirStrikeRocketName);
            airStrike.transform.position = _owner.position + offset;
            airStrike.SetActive(true);
            airStrike.GetComponent<AirStrikeRocket>().Init(_owner);
        }

        warplane.gameObject.SetActive(false);
        // The object stays active for one more second after the plane is hidden, and the camera
        // shake runs through that second.
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
        CarFollow.instance.shake.StopShake();
    }

    private void SpawnStorm()
    {
        Audio.PlayAction(Audio.Action.PlayStorm);

        GameObject storm = NewPool.instance.Get(NewPool.StormCloud);
        storm.gameObject.SetActive(true);
        // The cloud appears 40 units ahead of and 70 units above the owner, and StormCloud then
        // eases it toward its own target position.
        storm.transform.position = new Vector3(_owner.position.x + 40, _owner.position.y + 70);
        storm.transform.rotation = Quaternion.identity;        

        RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Storm);
        gameObject.SetActive(false);
    }
}
