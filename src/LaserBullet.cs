/*
 * Pooled projectile that flies in a straight line. Go arms it with a lifetime and a target, and
 * each frame Move advances it along its right vector at Speed. It then linecasts from last frame's
 * position to the new one against the Ground, Player and Car layers, so fast movement cannot skip
 * a thin collider. A hit sends Wound up the hit object's hierarchy and explodes the bullet, as
 * does running out of FlyTime. Explosion hides the object, plays the laser particle and pushes
 * nearby rigidbodies away.
 */
using UnityEngine;

public class LaserBullet : MonoBehaviour, IItemBase
{
    //========================================
    //variables
    public float flyTime;
    public float angularSpeed;
    public float bodySpeed;
    public float speed;
    public float damage;
    public float force;
    public float radius;

    Transform _transform;

    Rigidbody2D _body;
    float localTime;
    Transform target;
    Vector3 vectorToTarget = new Vector3();

    Vector3 farPos = new Vector3(25, -5, 0);

    //========================================
    //Properties
    public Transform transform { get { if (_transform == null) { _transform = gameObject.transform; } return _transform; } set { _transform = value; } }
    public float FlyTime { get { return flyTime; } set { flyTime = value; } }
    public float AngularSpeed { get { return angularSpeed; } set { angularSpeed = value; } }
    public float BodySpeed { get { return bodySpeed; } set { bodySpeed = value; } }
    public float Speed { get { return speed; } set { speed = value; } }
    public float Damage { get { return damage; } set { damage = value; } }
    public float Force { get { return force; } set { force = value; } }
    public float Radius { get { return radius; } set { radius = value; } }
    //========================================
    //
    Rigidbody2D Body { get { if (_body == null) { _body = gameObject.GetComponent<Rigidbody2D>(); } return _body; } }

    //Raycast for collision
    Vector3 previosPosition = new Vector3(0, 0, 0);
    RaycastHit2D[] hit = new RaycastHit2D[1];

    private int _layerCast = -1;
    int layerCast
    {
        get
        {
            if (_layerCast == -1)
            {
                _layerCast = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Car");
            }
            return _layerCast;
        }
    }

    Collider2D[] hitColliders = new Collider2D[20];

    public void Go(Transform dir = null)
    {
        localTime = FlyTime;
        target = dir;
    }

    public void Update()
    {
        Move();
    }

    public void Move()
    {
        localTime -= Time.deltaTime;
        if (localTime <= 0)
        {
            Explosion();
        }

        transform.position += transform.right * Speed * Time.deltaTime;

        var count = Physics2D.LinecastNonAlloc(previosPosition, transform.position, hit, layerCast);
        if (count > 0)
        {
            if (hit[0].collider != null && hit[0].collider.gameObject.activeSelf)
            {
                // Damage is sent as a negative amount; DontRequireReceiver keeps the call silent
                // when no parent handles Wound.
                hit[0].transform.SendMessageUpwards("Wound", -Damage, SendMessageOptions.DontRequireReceiver);
                Explosion();
            }
        }

        previosPosition = transform.position;
    }


    public void OnEnable()
    {
        // Resets the linecast start each time the bullet is reused from the pool, so the first
        // check does not span from where it last exploded.
        previosPosition = transform.position;
    }


    public void Explosion()
    {
        // Unity's overloaded == reports a destroyed component as null, so a call after destruction
        // does nothing.
        if (this == null)
            return;

        gameObject.SetActive(false);

        Pool.Animate(Pool.Particles.lasereffect, transform.position, null);

        AddForce();
    }

    //========================================
    public void AddForce()
    {
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, Radius, hitColliders);
        for (int i = 0; i < hitColliders.Length && i < count; i++)
        {
            if (hitColliders[i].attachedRigidbody != null)
            {
                // The impulse scales with mass, so every body gets the same change in velocity:
                // Force 5 on mass 2 is an impulse of 10, which is 5 units/s.
                hitColliders[i].attachedRigidbody.AddForce((hitColliders[i].transform.position - transform.position).normalized * Force * hitColliders[i].attachedRigidbody.mass, ForceMode2D.Impulse);
            }
        }
    }
}
