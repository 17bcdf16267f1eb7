/*
 * Moves a pooled projectile along its right axis each frame. It checks the segment swept since the
 * last frame, first against construction walls and then against ground, object and enemy layers. A
 * hit on the second group sends a damage message. Either kind of hit plays a particle effect,
 * deactivates the bullet and pushes nearby rigidbodies outward. Go must be called on launch to set
 * the lifetime and the damage payload.
 */
using UnityEngine;

public class Bullet : MonoBehaviour, IItemBase
{

    private Transform _transform;
    /// <summary>
    /// Caches the Transform on first access so per-frame movement avoids repeated lookups; the
    /// setter can replace the cached value.
    /// </summary>
    public new Transform transform {
        get {
            if (_transform == null) {
                _transform = gameObject.transform;
            }
            return _transform;
        }
        set {
            _transform = value;
        }
    }

    public float flyTime;
    public float angularSpeed;
    public float bodySpeed;
    public float speed;
    public float damage;
    public float force;
    public float radius;

    public float FlyTime {
        get {
            return flyTime;
        }
        set {
            flyTime = value;
        }
    }

    public float AngularSpeed {
        get {
            return angularSpeed;
        }
        set {
            angularSpeed = value;
        }
    }

    public float BodySpeed {
        get {
            return bodySpeed;
        }
        set {
            bodySpeed = value;
        }
    }

    public float Speed {
        get {
            return speed;
        }
        set {
            speed = value;
        }
    }

    public float Damage {
        get {
            return damage;
        }
        set {
            damage = value;
        }
    }

    public float Force {
        get {
            return force;
        }
        set {
            force = value;
        }
    }

    public float Radius {
        get {
            return radius;
        }
        set {
            radius = value;
        }
    }

    private Rigidbody2D _body;
    private Rigidbody2D Body {
        get {
            if (_body == null) {
                _body = gameObject.GetComponent<Rigidbody2D>();
            }
            return _body;
        }
    }

    /// <summary>
    /// Remaining lifetime in seconds, loaded from FlyTime by Go and counted down in Move.
    /// </summary>
    private float localTime;
    private Transform target;
    private Vector3 vectorToTarget = new Vector3();

    private Vector3 farPos = new Vector3(25, -5, 0);

    /// <summary>
    /// Start of each frame's swept segment, so a fast bullet cannot pass through a thin collider
    /// between two frames.
    /// </summary>
    Vector3 previosPosition = new Vector3(0, 0, 0);

    /// <summary>
    /// One-element buffer: only the first hit of each linecast is read.
    /// </summary>
    RaycastHit2D[] hit = new RaycastHit2D[1];

    /// <summary>
    /// -1 marks the mask as not built yet. The first read sets one bit per named layer; for
    /// example, a layer numbered 8 adds 1 &lt;&lt; 8 = 256.
    /// </summary>
    private int _layerCast = -1;

    private int layerCast {
        get {
            if (_layerCast == -1) {
                _layerCast = (1 << LayerMask.NameToLayer("Ground")) |
                             (1 << LayerMask.NameToLayer("OnlyWheezbangs")) |
                             (1 << LayerMask.NameToLayer("Object")) |
                             (1 << LayerMask.NameToLayer("Enemy"));
            }
            return _layerCast;
        }
    }

    private int _wallLayerCast = -1;

    private int wallLayerCast {
        get {
            if (_wallLayerCast == -1) {
                _wallLayerCast = (1 << LayerMask.NameToLayer("Constructions"));
            }
            return _wallLayerCast;
        }
    }

    public void Go(Transform dir = null)
    {
        localTime = FlyTime;
        target = dir;
        // The DamageInfo instance is reused across launches, so each Go overwrites the damage
        // carried by later hits.
        Info.dmg = Damage;
        Info._type = DamageInfo.Type.bullet;
    }

    public void OnEnable()
    {
        // A pooled bullet is re-enabled at a new spot; starting the segment here keeps the first
        // linecast from reaching back to where it last was.
        previosPosition = transform.position;
    }

    public void Update()
    {
        Move();
    }

    public void Move()
    {
        localTime -= Time.deltaTime;
        // On expiry the bullet is deactivated, but the rest of this frame's movement and checks
        // still run.
        if (localTime <= 0)
        {
            // Unity's overloaded comparison makes this true once the component has been destroyed.
            if (this == null)
                return;
            gameObject.SetActive(false);
        }
        // The speeds add up: 20 + 5 units per second at 0.02 s per frame moves the bullet 0.5
        // units.
        transform.position += transform.right * (Speed + BodySpeed) * Time.deltaTime;

        int hits = Physics2D.LinecastNonAlloc(previosPosition, transform.position, hit, wallLayerCast);

        // Walls are tested first and end the step without damage, so a target behind a wall is not
        // hit in the same frame.
        if (hits > 0 && hit[0].transform) //If line cast cross with walls
        {
            Pool.Animate(Pool.Particles.bulletHit, transform.position);
            Explosion();
            return;
        }
            
        hits = Physics2D.LinecastNonAlloc(previosPosition, transform.position, hit, layerCast);

        if (hits > 0 && hit[0].transform) { //If line cast cross with something useful
            // The hit object or any parent with an AddDamage method receives Info; objects without
            // one are skipped.
            hit[0].transform.SendMessageUpwards("AddDamage", Info, SendMessageOptions.DontRequireReceiver);
            Pool.Animate(Pool.Particles.bulletHit, transform.position);
            Explosion();
        }

        previosPosition = transform.position;
    }

    public void Explosion()
    {
        if (this == null)
            return;

        // Deactivating first stops further updates; the sound and the push still run in this call.
        gameObject.SetActive(false);

        Audio.PlayAction(Audio.Action.OnBulletRicochet);
        AddForce();
    }

    private Collider2D[] hitColliders = new Collider2D[20];
    public void AddForce()
    {
        // Only the first 20 colliders fit the buffer; any others in the radius get no push.
        int collidersInArea = Physics2D.OverlapCircleNonAlloc(transform.position, Radius, hitColliders);

        for (int i = 0; i < hitColliders.Length && i < collidersInArea; i++) {
            if (hitColliders[i].attachedRigidbody != null) {
                // The impulse is Force times the body's mass, so each body gets the same speed
                // change: Force 5 on mass 2 gives impulse 10, which is 5 units per second away
                // from the bullet.
                hitColliders[i].attachedRigidbody
                    .AddForce((hitColliders[i].transform.position - transform.position).normalized * Force * hitColliders[i].attachedRigidbody.mass, ForceMode2D.Impulse);
            }
        }
    }

    /// <summary>
    /// One damage payload per bullet, filled in by Go and sent with every hit message.
    /// </summary>
    private DamageInfo Info = new DamageInfo();
}
