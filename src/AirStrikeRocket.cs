/*
 * Flies a pooled rocket straight at a random point beside its owner and explodes on first contact
 * with ground, enemies, objects or stairs. Init aims it once, then Update moves it at a fixed
 * speed each frame. On impact one shared DamageInfo goes to the body hit and to tagged bodies in
 * the blast radius, and the rocket deactivates so it can be reused.
 */
using UnityEngine;
using Rnd = UnityEngine.Random;

public class AirStrikeRocket : MonoBehaviour
{
    [SerializeField]
    private Transform _myTransform;

    [SerializeField]
    private float _moveSpeed;

    [SerializeField]
    private LayerMask _layerMask;

	[SerializeField] 
	private float _damage;

	[SerializeField] 
	private float _minOffset;

	[SerializeField] 
	private float _maxOffset;

    [SerializeField]
    private float _radiusOfExplosion;

    private Transform _ownerTransform;

	private Vector3 _moveDirection;

	private Vector3 _previousPosition;

	private DamageInfo _info = new DamageInfo();

	private Collider2D[] hitColliders = new Collider2D[20];

    /// <summary>
    /// Set again on every enable, so a reused rocket carries the current _damage value.
    /// </summary>
    private void OnEnable()
    {
		_info.dmg = _damage;
		_info._type = DamageInfo.Type.skill;
    }

    void OnCollisionEnter2D(Collision2D collider)
    {
        if (collider.gameObject.tag == "Ground" || collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "Object" || collider.gameObject.tag == "Staircase")
        {
            
			Pool.Animate (Pool.Particles.explosionRed, collider.contacts [0].point);

			// The body that is hit directly takes damage here, and the area loop skips it.
			collider.transform.SendMessageUpwards ("AddDamage",_info,SendMessageOptions.DontRequireReceiver);

			var count = Physics2D.OverlapCircleNonAlloc (collider.contacts[0].point, _radiusOfExplosion, hitColliders);

			// The array holds at most 20 colliders, so any further ones in the radius are ignored.
			for(int i = 0; i< hitColliders.Length && i < count; i++)
			{
				if (hitColliders [i].attachedRigidbody != null && hitColliders [i].attachedRigidbody != collider.rigidbody)
					if (hitColliders [i].attachedRigidbody.CompareTag ("Object") || hitColliders[i].attachedRigidbody.CompareTag("Enemy")) 
					{
						hitColliders[i].transform.SendMessageUpwards ("AddDamage",_info,SendMessageOptions.DontRequireReceiver);
					}
			}
            DestroyRocket();
        }
    }

    public void Init(Transform ownerTransform)
    {
        _ownerTransform = ownerTransform;

        // The target keeps the owner's height and shifts x by a random offset. For example, a
        // rocket at (0,20) with its owner at (10,0) and an offset of 5 aims at (15,0), giving
        // direction (0.6,-0.8).
        var target = new Vector3(ownerTransform.position.x + Rnd.Range(_minOffset, _maxOffset), _ownerTransform.position.y);
        _moveDirection = (target - _myTransform.position).normalized;

        // For that direction Atan2 gives about -53 degrees, which turns the sprite's x axis along
        // the flight path.
        var angle = Mathf.Atan2(_moveDirection.y, _moveDirection.x);
        _myTransform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
    }

    private void Update()
    {
        _myTransform.position += _moveDirection * _moveSpeed * Time.deltaTime;
    }

    private void DestroyRocket()
    {
        gameObject.SetActive(false);
    }
}
