/*
 * A support drone circles its owner on a figure-eight path and fires pooled drone bullets at the
 * player's weapon target each time its rearm counter passes rearmTime. Init starts an entry
 * coroutine that lowers the drone from 50 units above the owner to offsetHeight over 50 frames,
 * then sets _started so Update takes over the orbit. When currentLifeTime reaches lifeTime, which
 * happens at once if the player leaves the car, the drone stops firing. It then moves along its
 * local negative x axis at 25 units a second and deactivates five seconds later.
 */
using System.Collections;
using UnityEngine;

public class Drone : MonoBehaviour
{
    public Transform owner;
    public Transform target
    {
        // Read from the player's weapon module on each access rather than stored, so it can change
        // or be null between frames.
        get { return RaceLogic.instance.player.WeaponModule.Target; }
        }

    public Transform _myTransform;
    public Transform[] bulletSpawns;
    public GameObject bulletPrefab;
    public LayerMask playerLayerMask;

    public float lifeTime;
    public float radiusOfMovement;
    public float moveSpeed;
    public float offsetHeight;

    [HideInInspector] public float      currentLifeTime;



    private bool _canShoot;
    private bool _isActive;
    private bool _started;

    public int type = 0;

    public float rearmCounter = 0;
    public float rearmTime;

    private void OnEnable()
    {
        _canShoot = false;
        _isActive = true;
        _started = false;

        if (_myTransform == null)
        {
            _myTransform = transform;
        }
    }

    internal void Init(Transform owner, float time)
    {
        this.owner = owner;
        lifeTime = time;

        StartCoroutine(MoveToPlayer());
    }
    
    IEnumerator MoveToPlayer()
    {
        float y = 50;
        int frames = 50;
        // Per-frame descent: with offsetHeight 10, each of the 50 frames lowers the height by
        // (50-10)/50 = 0.8, reaching offsetHeight as the loop ends.
        float offY = (y - offsetHeight) / frames;
        
        for (int i = 0; i < frames; i++)
        {
            // currentLifeTime does not advance during the entry, so x stays at the orbit point for
            // the phase the spawner set while only the height falls.
            float x = owner.position.x + Mathf.Cos(currentLifeTime * moveSpeed) * 0.5f * 
            radiusOfMovement;

            float h = owner.position.y + y +
                Mathf.Sin(currentLifeTime * moveSpeed * 2f) * radiusOfMovement / 2f;
             _myTransform.position = new Vector3(x, h);
            
            y -= offY;

            yield return null;
        }

        _started = true;
        // Calling Update directly runs the first orbit step in this same frame instead of waiting
        // for the next one.
        Update();
    }

    private void Update()
    {
        if (!RaceLogic.instance.player.IsInCar)
        {
            // Pushing the life timer to its end makes the next active frame retire the drone.
            currentLifeTime = lifeTime;
        }
        if (RaceLogic.instance.RaceIsFinished)
            return;

        if (!_started)
        {
            return;
        }
        if (!_isActive)
        {
           // Local-space translate, so the drift direction follows the rotation last set by Shoot.
           _myTransform.Translate(-25 * Time.deltaTime, 0, 0);
           return;
        }

        if (currentLifeTime >= lifeTime)
        {
            _isActive = false;
            StartCoroutine(StopDrone());
        }
        else
        {
            float t = currentLifeTime;
            // x swings by half the radius at moveSpeed, and height by half the radius at twice
            // that rate, which traces a figure eight; radiusOfMovement 10 gives ±5 on both axes.
            float x = owner.position.x + Mathf.Cos( t * moveSpeed) * 0.5f * radiusOfMovement;
            float h = owner.position.y + offsetHeight +
                      Mathf.Sin(t * moveSpeed * 2f) * radiusOfMovement / 2f;

            currentLifeTime += Time.deltaTime;
            rearmCounter += Time.deltaTime;
            _myTransform.position = new Vector3(x, h);

            // Once armed, _canShoot stays set until a target exists, so the drone fires on the
            // first frame a target appears.
            if (rearmCounter > rearmTime)
            {
                _canShoot = true;
            }

            if (_canShoot && target)
            {
                rearmCounter = 0;
                _canShoot = false;
                Shoot();
            }
        }
    }

    private IEnumerator StopDrone()
    {
        yield return new WaitForSeconds(5);

        DisableDrone();
    }

    private void DisableDrone()
    {
        gameObject.SetActive(false);
    }

    private void Shoot()
    {
        Vector3 temp = target.transform.position - _myTransform.position;
        var angle = Mathf.Atan2(temp.y, temp.x);
        // The drone turns to face the target before spawning, because each bullet copies this
        // rotation.
        _myTransform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg);
        for (int i = 0; i < bulletSpawns.Length; i++)
        {
                // One bullet per spawn point. Each bullet is activated before Init so that its
                // OnEnable reset does not overwrite the heading that Init sets.
                GameObject tempGO = NewPool.instance.Get(NewPool.DroneBulletName);
                tempGO.gameObject.SetActive(true);
                tempGO.transform.position = bulletSpawns[i].position;
                tempGO.transform.rotation = _myTransform.rotation;
                tempGO.GetComponent<BulletDrones>().Init(target);
        }
    }

    
}
