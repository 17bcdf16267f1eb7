/*
 * A thrown explosive ball is launched on activation by an impulse in a random down-right
 * direction. It spins by torque every frame and is returned to the pool with an explosion effect
 * after _timeToDestroy seconds. On touching something tagged Enemy or Object, it damages that
 * body, then every other tagged body with a rigidbody near the contact point, and deactivates.
 */
using UnityEngine;

public class FallingBall : MonoBehaviour
{

    [SerializeField]
    private int x;
    [SerializeField]
    private Transform _owner;

    [SerializeField] private float _moveSpeed;
    [SerializeField] private LayerMask _layerMask;

    [SerializeField] private float _damage;
    [SerializeField] private float _radiusOfExplosion;

    [SerializeField] private float _timeToDestroy;
    [SerializeField] private float _throwPower;
    [SerializeField] private float _torque;

    private float _timeCounter;
    private DamageInfo _info = new DamageInfo();

    Collider2D[] hitColliders = new Collider2D [20];

    private void OnEnable()
    {
        _info.dmg = _damage;
        _info._type = DamageInfo.Type.skill;

        _timeCounter = 0;

        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // The integer overload of Range excludes 360, so the angle is 300 to 359 degrees: cos is
        // positive and sin negative, sending the ball right and downward.
        float angleRad = Random.Range(300,360) * Mathf.Deg2Rad;
        Vector2 dir = new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
        rb.AddForce(dir * _throwPower, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "Object")
        {
            Pool.Animate(Pool.Particles.explosionRed, collider.contacts[0].point);
            collider.transform.SendMessageUpwards("AddDamage", _info, SendMessageOptions.DontRequireReceiver);
            int count = Physics2D.OverlapCircleNonAlloc(collider.contacts[0].point, _radiusOfExplosion, hitColliders);
            // The body hit directly is skipped here, as it has already taken damage above.
            for (int i = 0; i < hitColliders.Length && i < count; i++)
            {
                // Comparing rigidbodies also skips the other colliders of the directly hit body,
                // so it is damaged once; colliders with no rigidbody take no splash damage.
                if (hitColliders[i].attachedRigidbody != null && hitColliders[i].attachedRigidbody != collider.rigidbody)
                {
                    // The tag is checked on the rigidbody's object, so child colliders count by
                    // their body's tag.
                    if (hitColliders[i].attachedRigidbody.CompareTag("Object") ||
                        hitColliders[i].attachedRigidbody.CompareTag("Enemy"))
                    {
                        hitColliders[i].transform.SendMessageUpwards("AddDamage", _info, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            DestroyBall();
        }
    }

    public void Init(Transform owner)
    {
    }

    private void DestroyBall()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        GetComponent<Rigidbody2D>().AddTorque(_torque);
        _timeCounter += Time.deltaTime;
        // The counter restarts at zero in OnEnable, so each reuse from the pool gets the full
        // lifetime.
        if (_timeCounter > _timeToDestroy)
        {
            Pool.Animate(Pool.Particles.explosionRed, transform.position);
            DestroyBall();
        }
    }
}
