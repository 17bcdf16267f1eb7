/*
 * A storm cloud follows the race car at _offsetX and hovers _heightAboveGround over the ground
 * found by a downward raycast, plus a random bob. Once _attackDelay has passed, it strikes the
 * first enemy-layer collider within 100 units below it with a pooled lightning bolt. The cloud
 * lives for _lifeTime seconds, a span cut short at once if the player leaves the car, then rises
 * for 120 frames and deactivates. Each bolt receives this cloud and its spawn point, so it stays
 * attached while the cloud moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StormCloud : MonoBehaviour
{

    public Transform owner;

    [SerializeField] float _moveSpeed;
    [SerializeField] float _heightAboveGround;
    [SerializeField] private float _offsetX;
    [SerializeField] private float _attackDelay;
    [SerializeField] private float _lifeTime;

    private float _timeCounter;
    private float _lifeCounter;
    [SerializeField] private GameObject _lightingPrefab;
    [SerializeField] private LayerMask _layerEnemyMask;
    [SerializeField] private LayerMask _layerGroundMask;
    [SerializeField] private Transform lightingSpawnPoint;

    private bool _isActive = true;

    private Transform _myTransform;
    private float _randomOffset;
    private float _randomOffsetCounter;
    /// <summary>
    /// Seconds until the next bob target; it starts at 2 and is redrawn between 1.5 and 3 at each
    /// change.
    /// </summary>
    private float _randomOffsetGoal = 2f;
    RaycastHit2D[] _hit = new RaycastHit2D[1];


    private void OnEnable()
    {
        _myTransform = transform;
        _lifeCounter = 0;
        _isActive = true;
    }

    private void Update()
    {
        if (!RaceLogic.instance.player.IsInCar)
        {
            _lifeCounter = _lifeTime;
        }
        if (RaceLogic.instance.RaceIsFinished)
            return;

        if (!_isActive)
            return;

        if (_lifeCounter >= _lifeTime)
        {
            _isActive = false;
            StartCoroutine(Death());
        }
        else
        {
            if (_randomOffsetCounter >= _randomOffsetGoal)
            {
                _randomOffset = Random.Range(-4f, 4f);
                _randomOffsetGoal = Random.Range(1.5f, 3f);
                _randomOffsetCounter = 0;
            }
            _randomOffsetCounter += Time.deltaTime;

            _lifeCounter += Time.deltaTime;

            Vector3 posGoal = new Vector3(RaceLogic.instance.car.transform.position.x + _offsetX, FindGround() + _randomOffset);
            // Each frame the cloud moves twice the remaining gap times delta time, an exponential
            // ease; at 60 fps it closes about 3.3% of the gap per frame, so it trails a moving car
            // smoothly.
            Vector3 delta2 = (posGoal - _myTransform.position) * 2f * Time.deltaTime;
                _myTransform.position += delta2;

            _timeCounter += Time.deltaTime;
            // Only Attack resets this counter, so once the delay has passed the cloud checks every
            // frame until it finds a target, then waits again.
            if (_timeCounter > _attackDelay)
            {
                CheckForTargets();
            }
        }
    }

    private IEnumerator Death()
    {
        for (int i = 0; i < 120; i++)
        {
            // The cloud rises at 20 units a second for 120 frames, which is 40 units at 60 fps,
            // before it deactivates.
            _myTransform.position += Vector3.up * 20f * Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    public float FindGround()
    {        
        int count = Physics2D.RaycastNonAlloc(_myTransform.position, new Vector2(0, -1), _hit, 100, _layerGroundMask);
        // The collider must also carry the Ground tag; the ground mask alone is not enough.
        if (count > 0 && _hit[0].collider && _hit[0].collider.gameObject.activeSelf && _hit[0].collider.tag == "Ground")
        {
            return _hit[0].point.y + _heightAboveGround;
        }

        // With no ground within 100 units, the height falls back to 50 above the car, and
        // _heightAboveGround is not added.
        return RaceLogic.instance.car.transform.position.y + 50;
    }

    private void CheckForTargets()
    {
        Vector3 pointUnderTheCloud = new Vector3(_myTransform.position.x, _myTransform.position.y - 100);
        int count = Physics2D.LinecastNonAlloc(_myTransform.position, pointUnderTheCloud, _hit, _layerEnemyMask.value);
        if (count > 0 && _hit[0].collider && _hit[0].collider.gameObject.activeSelf)
        {
            Attack(_hit[0].collider.gameObject);
        }
    }

    private void Attack(GameObject target)
    {
        _timeCounter = 0;
        GameObject lighting = NewPool.instance.Get(NewPool.Lighting);
        lighting.SetActive(true);
        lighting.transform.position = lightingSpawnPoint.position;
        lighting.transform.rotation = Quaternion.identity;
        lighting.GetComponent<StormLighting>().Init(this, target, lightingSpawnPoint);
    }
}
