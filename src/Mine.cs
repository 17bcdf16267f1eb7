/*
 * Stationary pooled mine. Go arms a FlyTime countdown, after which the mine explodes on its own.
 * Contact with an object tagged CarMain or Player, by collision or by trigger, sends that object
 * negative Damage through Wound and explodes the mine at once. Explosion hides the mine and gives
 * nearby rigidbodies tagged Object or CarMain an outward impulse scaled by mass.
 */
using UnityEngine;

public class Mine : MonoBehaviour, IItemBase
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
        // Counts down by deltaTime inside Update, so the real time to explode does not depend on
        // frame rate.
        localTime -= Time.deltaTime;
        if (localTime <= 0)
        {
            Explosion();
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        // Objects with other tags are ignored entirely, so the mine neither damages them nor
        // detonates on them.
        if (coll.gameObject.tag != "CarMain" && coll.gameObject.tag != "Player") return;
        coll.gameObject.SendMessageUpwards("Wound", -Damage, SendMessageOptions.DontRequireReceiver);

        Explosion();
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        // Uses the same filter as the collision path, so the mine works with either a solid or a
        // trigger collider.
        if (coll.gameObject.tag != "CarMain" && coll.gameObject.tag != "Player") return;
        coll.gameObject.SendMessageUpwards("Wound", -Damage, SendMessageOptions.DontRequireReceiver);

        Explosion();
    }

    public void Explosion()
    {
        // A destroyed component compares equal to null in Unity, so late calls do nothing.
        if (this == null)
            return;

        gameObject.SetActive(false);

        AddForce();
    }

    //========================================
    public void AddForce()
    {
        // The 20-slot buffer caps how many colliders one blast can push.
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, Radius, hitColliders);
        for (int i = 0; i < hitColliders.Length && i < count; i++)
        {
            if (hitColliders[i].attachedRigidbody != null)
            {
                // The tag is read from the rigidbody's object, not the collider's, so a tagged
                // parent body covers its child colliders.
                if (hitColliders[i].attachedRigidbody.CompareTag("Object") ||
                    hitColliders[i].attachedRigidbody.CompareTag("CarMain"))
                {
                    hitColliders[i].attachedRigidbody.AddForce((hitColliders[i].transform.position - transform.position).normalized * Force * hitColliders[i].attachedRigidbody.mass, ForceMode2D.Impulse);
                }
            }
        }
    }
}
