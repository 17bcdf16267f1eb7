/*
 * Portal visual attached to the player's car. Init parents it to the car and starts one of two
 * coroutines. A first portal slides in ahead of the car and fires the enter callback partway
 * through. A later portal trails behind the car until GoAway makes it stop, wait and deactivate.
 * Meanwhile GenerParticles keeps taking pooled particle objects, tilting each by its spawn height,
 * and returning it when its animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PortalItem : MonoBehaviour
{
    [Header("Particles")]
    public List<GameObject> particlesPool = new List<GameObject>();

    public float speed;

    public float delay;

    public float maxAngleOffset = 45;

    public float lifeTime = 15;

    public string animName;

    public Transform topSpawnMarker;

    public Transform bottomSpawnMarker;

    private PlayerController _car;

    private System.Action OnCarEnterPortalAct;

    private float _originalSpeed;

    private bool _isFirstPortal;

    private bool _isEnabled = true;

    private bool _haveToSlowCar;

    private bool _haveToFollowCar;

    private bool _haveToLeave;

    private float _counter;

    private float _maxCarSpeedCached;

    private float _maxCarTorqueCached;

    private void OnEnable()
    {
        StartCoroutine(GenerParticles());
    }

    public void Init(System.Action action, PlayerController car, bool firstPortal = true)
    {
		transform.SetParent(car.transform);

        _isEnabled = true;
        _haveToLeave = false;
        _haveToFollowCar = !firstPortal;
        _haveToSlowCar = firstPortal;
        _isFirstPortal = firstPortal;
        _car = car;
        OnCarEnterPortalAct = action;

        if (firstPortal)
        {
            SlowCar();
        }

        if (firstPortal)
            StartCoroutine(GoToCar());
         else
            StartCoroutine(GoWithCar());
    }

    IEnumerator GoToCar()
    {
        // diff is how far the portal sits beyond the point 7 units ahead of the car, and lerping
        // it to 0 over 5 seconds slides the portal onto that point. For example, a portal 27 ahead
        // gives diff 20 and is 17 ahead at 2.5 s.
        float diff = transform.position.x - _car.transform.position.x - 7;
        float tLerp = 5;
        float counter = 0;
        float my = 0;
        bool carEntered = false;
        while (counter < tLerp)
        {
            // The callback fires once, at 72% of the slide (3.6 s).
            if(!carEntered && counter >= tLerp*(0.72f))
            {
                OnCarEnterPortalAct?.Invoke();
                _isEnabled = false;
                _haveToSlowCar = false;
                carEntered = true;
            }

            counter += Time.deltaTime;
            my = Mathf.Lerp(diff, 0, counter/ tLerp);
            transform.position = new Vector2(_car.transform.position.x + 7 + my, GetHeightAboveGround());
            
            CarFollow.instance.offset.ActivateSpeed = 0;
            // Each frame this widens the camera's x offset by 0.012, clamped to 1.
            CarFollow.instance.offset.xOffsetMax += 0.012f;
            CarFollow.instance.offset.xOffsetMax = Mathf.Clamp(CarFollow.instance.offset.xOffsetMax, 0, 1);

            yield return 0;
        }
    }

    IEnumerator GoWithCar()
    {
        Vector3 pos = Vector3.zero;

        while (true)
        {
            if (!_haveToLeave)
            {
                transform.position = new Vector2(_car.transform.position.x - 7, GetHeightAboveGround());
                pos = transform.position;
            }
            else
            {
                float tLerp = 5;
                float counter = 0;
                // Unparenting with worldPositionStays false moves the portal, so its last followed
                // position is restored from pos. It then waits 5 seconds and deactivates, which
                // also stops GenerParticles.
                transform.SetParent(null, false);
                transform.position = pos;

                while (counter < tLerp)
                {
                    counter += Time.deltaTime;
                    yield return 0;
                }
                gameObject.SetActive(false);
                yield break;
            }

            yield return 0;
        }
    }

    private float GetHeightAboveGround()
    {
        // Casts straight down from the portal's own position for up to 100 units. With no ground
        // hit, the result is 8.
        var h = Physics2D.Raycast(transform.position, -Vector2.up, 100, 1 << LayerMask.NameToLayer("Ground"));
        float y = 0;

        if (h.collider != null)
        {
            y = h.point.y;
        }

        return y + 8;
    }

    public void SlowCar()
    {
    }

    public void GoAway()
    {
        _haveToLeave = true;
        speed = _originalSpeed;
    }

    IEnumerator GenerParticles()
    {
        while (true)
        {
            if (particlesPool.Count <= 0)
            {
                yield return 0;
                continue;
            }

            // This is recomputed from animName on every spawn and overrides the value set in Init.
            if (animName == "particle_01")
                _isFirstPortal = true;
            else
                _isFirstPortal = false;

            var item = particlesPool.Last();
            item.gameObject.SetActive(true);
            var anim = item.GetComponentInChildren<Animation>();
            particlesPool.Remove(item);
            var posY = Random.Range(bottomSpawnMarker.position.y, topSpawnMarker.position.y);
            item.transform.position = new Vector3(transform.position.x, posY, transform.position.z);

            // shift is the spawn height as a fraction between the markers. The tilt grows with
            // distance from the middle, up to half of maxAngleOffset. For example, with markers at
            // 0 and 10 and posY 8, shift is 0.8 and the angle is 13.5, negated for a first portal.
            float shift = (posY - bottomSpawnMarker.position.y) / (topSpawnMarker.position.y - bottomSpawnMarker.position.y);
            float delta = Mathf.Abs(shift - 0.5f);
            float angle = maxAngleOffset * delta;

            if ((shift >= 0.5f && _isFirstPortal) || (shift <= 0.5f && !_isFirstPortal))
                angle *= -1;
            item.transform.eulerAngles = new Vector3(item.transform.eulerAngles.x, item.transform.eulerAngles.y, angle);

            StartCoroutine(ParticleLifeTime(anim));
            // Waits the configured delay with up to 10% jitter either way.
            yield return new WaitForSeconds(delay * Random.Range(0.9f, 1.1f));
        }
    }

    IEnumerator ParticleLifeTime(Animation item)
    {
        item.Play(animName);
        while (item.isPlaying)
        {
            yield return 0;
        }

        // Returns the Animation's parent to the pool, so the Animation must sit on a direct child
        // of the pooled object.
        item.transform.parent.gameObject.SetActive(false);
        particlesPool.Add(item.transform.parent.gameObject);
    }
}
