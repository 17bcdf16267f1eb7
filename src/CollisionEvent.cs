/*
 * Drives a wheel-smoke particle effect from this object's 2D collisions. SetupParticles picks a
 * prefab by level and places an instance beside the parent Rigidbody2D. Collision callbacks
 * refresh a short contact counter, and Update keeps emission on only while that counter is
 * non-negative and the body is moving. Enabling or disabling this component shows or hides the
 * particle object with it.
 */
using UnityEngine;


public class CollisionEvent : MonoBehaviour
{
    ParticleSystem particle;
    /// <summary>
    /// Contact counter: each collision callback sets it to 3 and every Update decrements it, so
    /// after the last contact emission stays on for three Updates (2, 1, 0) and stops at -1.
    /// </summary>
    private int col;
    private Vector2 pos;
    public bool EnableParticels = true;
    public string ParticlesName = "WheelsSmoke";
    public string ParticlesNameSnow = "WheelsSmokeSnow";
    private bool _needParticles = true;

    private Rigidbody2D body;
    public Rigidbody2D Body
    {
        get
        {
            if (body == null)
            {
                body = this.GetComponentInParent<Rigidbody2D>();
            }
            return body;
        }
    }

    private CarController carController;
    private CarController CarController
    {
        get
        {
            if (carController == null)
            {
                carController = (this.gameObject.GetComponentInParent<CarController>());
            }
            return carController;
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (this.enabled == false)
            return;
        CarController.OnCollisionStay2DChild();
        pos = coll.contacts[0].point;
        col = 3;
    }
    void OnCollisionStay2D(Collision2D coll)
    {
        if (this.enabled == false)
            return;
        if (!_needParticles)
            return;
        pos = coll.contacts[0].point;
        col = 3;
        // The particle object follows the contact point only for Ground contacts, but contacts on
        // any layer keep emission alive through col.
        if (coll.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            particle.transform.position = coll.contacts[0].point;
        }
    }

    
    float speed;
    public void Start()
    {
        SetupParticles();
    }

    public void ChangeParticles()
    {
        if (particle)
        {
            particle.gameObject.SetActive(false);
            
        }
        SetupParticles();
    }

    private void SetupParticles()
    {
        // In Level4 there is no particle instance, and _needParticles stops the stay callback and
        // EmitParticle from touching the null reference.
        if (Progress.game.activeLevel == "Level4")
        {
            particle = null;
            _needParticles = false;
            return;
        }
        _needParticles = true;
        string particleName = Progress.game.activeLevel == "Level3" ? ParticlesNameSnow : ParticlesName;
        GameObject tmpParticle = Resources.Load(particleName) as GameObject;
        var go = Instantiate(tmpParticle) as GameObject;
        // The instance goes under the body's parent at the body's local position, so it is a
        // sibling of the body rather than its child.
        go.transform.parent = Body.transform.parent;
        go.transform.localPosition = Body.transform.localPosition;
        particle = go.GetComponent<ParticleSystem>();
        particle.GetComponent<Renderer>().sortingLayerName = "Car";
        particle.GetComponent<Renderer>().sortingOrder = 40;
    }

    public void OnEnable()
    {
        if (particle != null)
        {
            particle.gameObject.SetActive(true);
        }
    }

    public void Update()
    {
        col--;
        if (EnableParticels && _needParticles)
        {
            EmitParticle(pos);
        }
    }

    public void EmitParticle(Vector2 pos)
    {
        // Playback speed grows with body speed: at rest it is 1, and at 10 units/s it is 2.35.
        // Emission needs speed > 1, so a resting body emits nothing even while in contact.
        speed = 1f + 1.35f * (Body.velocity.magnitude / 10f);
        particle.playbackSpeed = speed;
        if (speed > 1 && col >= 0)
        {
            particle.enableEmission = true;
        }
        else
        {
            particle.enableEmission = false;
            return;
        }
    }

    public void OnDisable()
    {
        if (particle != null)
        {
            particle.gameObject.SetActive(false);
        }
    }
}
