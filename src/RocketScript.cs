/*
 * Flies a homing rocket that explodes on impact or when its time runs out. Go arms it with a
 * duration, an optional target and damage. Each Update retargets once if the target was
 * deactivated, then Move turns, advances and linecasts the path covered since the last frame. An
 * explosion deactivates the object, plays a sound and pushes nearby bodies tagged "Object"
 * outward.
 */
using UnityEngine;

public class RocketScript : MonoBehaviour, IItemBase
{
    public Transform SmokeTransform;

    private Transform _transform;
    /// <summary>
    /// Hides Component.transform behind a cached lookup. The setter replaces the cached reference.
    /// </summary>
    public new Transform transform {
        get {
            if(_transform == null){
                _transform = gameObject.transform;
            }
            return _transform;
        }
        set
        {
            _transform = value;
        }
    }

    //time
    public float flyTime;

    //angle speed
    public float angularSpeed;

    //body speed
    public float bodySpeed;
    
    //speed
    public float speed;

    //damage
    public float damage;

    //force and radius
    public float force, radius;


    public float FlyTime {
        get {
            return flyTime;
        }
        set {
            flyTime = value;
        }
    }
    
    public float AngularSpeed{
        get {
            return angularSpeed;
        }
        set {
            angularSpeed = value;
        }
    }

    public float BodySpeed{
        get {
            return bodySpeed;
        }
        set {
            bodySpeed = value;
        }
    }

    public float Speed{
        get {
            return speed;
        }
        set {
            speed = value;
        }
    }

    public float Damage{
        get {
            return damage;
        }
        set {
            damage = value;
        }
    }

    public float Force{
        get {
            return force;
        }
        set {
            force = value;
        }
    }

    public float Radius{
        get {
            return radius;
        }
        set {
            radius = value;
        }
    }

    private Rigidbody2D _body;
    private Rigidbody2D Body
    {
        get
        {
            if (_body == null)
            {
                _body = gameObject.GetComponent<Rigidbody2D>();
            }
            return _body;
        }
    }

    private float localTime;

    //target
    private Transform target;
    public float startingAngularSpeed;

    public Car2DWeaponModuleBase weaponModule;
    public EnemyController targetAsEnemy;

    Vector3 vectorToTarget = new Vector3();
    private Vector3 farPos = new Vector3(25, 0, 0);

    private Vector3 previosPosition = new Vector3(0, 0, 0);

    /// <summary>
    /// -1 means the mask is not built yet. On first use the getter ORs the bits of five named
    /// layers.
    /// </summary>
    private int _layerCast = -1;
    private int layerCast
    {
        get
        {
            if (_layerCast == -1)
            {
                _layerCast = 1 << LayerMask.NameToLayer("Ground") |
                   1 << LayerMask.NameToLayer("OnlyWheezbangs") | 1 << LayerMask.NameToLayer("Object") |
                   1 << LayerMask.NameToLayer("Enemy") |
                   1 << LayerMask.NameToLayer("Constructions");
            }
            return _layerCast;
        }
    }
    
    public void Go(Transform dir = null)
    {
        // Damage is copied into Info here, so a change to Damage after launch takes effect only on
        // the next Go.
        localTime = FlyTime;
        target = dir;
        Info.dmg = Damage;
        Info._type = DamageInfo.Type.rocket;
        // Adding and then subtracting the position leaves farPos, so the default heading is
        // (25,0,0), world +x.
        vectorToTarget = transform.position + farPos - transform.position;
        AngularSpeed = startingAngularSpeed;
        _changedTarget = false;
        if (target)
        {
            targetAsEnemy = target.GetComponent<EnemyController>();
        }
    }

    public void OnEnable()
    {
        previosPosition = transform.position;
    }

    private bool _changedTarget = false;

    public void Update()
    {

        // _changedTarget allows only one retarget per launch. If no new target is found, the
        // rocket heads along farPos.
        if (!_changedTarget && target != null && !target.gameObject.activeSelf)
        {
            target = weaponModule.GetFrontTarget(transform);
            _changedTarget = true;

            if (target == null)
                vectorToTarget = farPos;
        }

        Move();
    }

    DamageInfo Info = new DamageInfo();
    public void Move()
    {
        localTime -= Time.deltaTime;
        if (localTime <= 0)
        {
            Explosion();
        }
        if (target != null && target.gameObject.activeInHierarchy)
        {
            vectorToTarget = target.position - transform.position;
        }

        if (target != null)
        {
            float dist = (vectorToTarget).magnitude;
            // Turning speeds up near the target: three times the starting speed within 10 units,
            // twice within 30. The raised value stays until the next Go.
            if (dist < 10f)
            {
                angularSpeed = startingAngularSpeed * 3;
            }
            else if (dist < 30)
            {
                angularSpeed = startingAngularSpeed * 2;
            }
        }
			


        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg, Vector3.forward), Time.deltaTime * AngularSpeed);

        // Speed rises as time runs out. With FlyTime 2, one second left doubles it and half a
        // second left quadruples it.
        transform.position += transform.right * (Speed + BodySpeed) * (FlyTime/localTime) * Time.deltaTime;
        
        // Casting from the previous position catches colliders passed between frames. The
        // one-element buffer holds only one hit, and only that hit is damaged.
        int raycast = Physics2D.LinecastNonAlloc(previosPosition,transform.position,hit,layerCast);
        if (raycast>0)
        {
            if (hit[0].collider && hit[0].collider.gameObject.activeSelf)
            {
                hit[0].transform.SendMessageUpwards("AddDamage", Info, SendMessageOptions.DontRequireReceiver);
            }

            Pool.Animate(Pool.Particles.rocketExplosion, transform.position, null);

            Explosion();
        }
        
        previosPosition = transform.position;
        
    }

    private RaycastHit2D[] hit = new RaycastHit2D[1];
    private Collider2D[] hitColliders = new Collider2D[20];

    public void Explosion()
    {
        // Unity's overloaded == is true for a destroyed component, so Explosion then does nothing.
        if (this == null)
            return;

        gameObject.SetActive(false);
        Audio.PlayAction(Audio.Action.OnRocketExplosion);
        AddForce();
    }

    public void AddForce()
    {
        
        // The buffer holds 20 colliders, so any others inside the radius get no push.
        int colliders = Physics2D.OverlapCircleNonAlloc(transform.position, Radius, hitColliders);
        for (int i = 0; i < hitColliders.Length && i<colliders; i++)
        {
            if (hitColliders[i].attachedRigidbody!=null && hitColliders[i].attachedRigidbody.CompareTag("Object"))
            {
                
                // Scaling by mass gives every pushed body the same velocity change, Force, away
                // from the centre. For example, Force 10 on mass 2 is an impulse of 20, which
                // changes velocity by 10.
                hitColliders[i].attachedRigidbody.AddForce((hitColliders[i].transform.position-transform.position).normalized*Force*hitColliders[i].attachedRigidbody.mass, ForceMode2D.Impulse);
            }
        }
    }
}
