/*
 * A pooled drone bullet flies straight along the direction to its target taken when Init runs, and
 * turns to face that direction. Each frame it linecasts from its position on the previous frame
 * against its layer mask. On a hit it sends AddDamage up the struck object's hierarchy, plays a
 * hit particle and explodes; running out of flight time also makes it explode. Exploding
 * deactivates the bullet, plays a sound and pushes rigidbodies within the radius outward. OnEnable
 * resets the timer and start point, so Init must follow activation.
 */
using UnityEngine;

public class BulletDrones : MonoBehaviour
{
    [SerializeField]
    private float _moveSpeed;

    [SerializeField]
    private float _flyTime;

    [SerializeField]
    private float _damage;

    [SerializeField]
    private float _radius;

    [SerializeField]
    private float _force;

    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    public Transform _myTransform;

    private float _localTime;
    private Transform _target;
    /// <summary>
    /// Start of the swept segment for the linecast: keeping last frame's position lets a fast
    /// bullet register colliders it crossed between frames.
    /// </summary>
    private Vector3 _previousPosition = new Vector3(0, 0, 0);
    private Vector3 moveVector;
    /// <summary>
    /// One-slot buffer: only the first hit is used, and the NonAlloc queries fill it in place
    /// instead of allocating a new array.
    /// </summary>
    private RaycastHit2D[] _hit = new RaycastHit2D[1];
    private DamageInfo _damageInfo = new DamageInfo();
    private Collider2D[] hitColliders = new Collider2D [20];

    private void OnEnable()
    {
        if (!_myTransform)
        {
            _myTransform = transform;
        }

        _previousPosition = _myTransform.position;
        _localTime = _flyTime;
        _damageInfo.dmg = _damage;
        _damageInfo._type = DamageInfo.Type.skill;
    }

    public void Init(Transform targetTransform)
    {
        _target = targetTransform;
        // The heading is a single snapshot, so the bullet does not home in if the target moves
        // afterwards.
        moveVector = _target.position - _myTransform.position;
    }

    private void Update()
    {
        // A lost or deactivated target sends the bullet back to the pool mid-flight, without the
        // explosion or its push.
        if ( _target == null || !_target.gameObject.activeSelf)
        {
            DestroyBullet();
            return;
        }
        Move();
    }

    private void DestroyBullet()
    {
        gameObject.SetActive(false);
    }

    private void Move()
    {
        // The timer counts down by the frame delta, like the position, so the flight time in
        // seconds does not depend on the frame rate.
        _localTime -= Time.deltaTime;

        if (_localTime <= 0)
            Explosion();

        Vector3 temp = moveVector.normalized;
        var angle = Mathf.Atan2(temp.y, temp.x);

        _myTransform.eulerAngles = new Vector3(0, 0, angle*Mathf.Rad2Deg);
        _myTransform.position += moveVector.normalized*_moveSpeed*Time.deltaTime;

        int count = Physics2D.LinecastNonAlloc(_previousPosition, _myTransform.position + _myTransform.forward*5, _hit, _layerMask.value);
        if (count > 0 && _hit[0].collider && _hit[0].collider.gameObject.activeSelf)
        {
            _hit[0].transform.SendMessageUpwards("AddDamage", _damageInfo, SendMessageOptions.DontRequireReceiver);
            Pool.Animate(Pool.Particles.bulletHit, _myTransform.position);
            Explosion();
        }
        _previousPosition = _myTransform.position;
    }

    public void Explosion()
    {
        if (this == null) 
            return;

        gameObject.SetActive(false);
        Audio.PlayAction(Audio.Action.OnBulletRicochet);
        AddForce();
    }

    public void AddForce()
    {
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, _radius, hitColliders);
        for (int i = 0; i < hitColliders.Length && i < count; i++)
        {
            if (hitColliders[i].attachedRigidbody != null)
            {
                // The impulse is scaled by mass, so every body gets the same speed change of
                // _force away from the centre; for example, _force 10 on a body of mass 3 gives an
                // impulse of 30 and a speed change of 10.
                hitColliders[i].attachedRigidbody.AddForce(
                    (hitColliders[i].transform.position - transform.position).normalized*_force * hitColliders[i].attachedRigidbody.mass, ForceMode2D.Impulse);
            }
        }
    }
}
