/*
 * Links a turret to its parent CarController. Start subscribes Shoot to the controller's OnShoot
 * event and sets ShootPoint as the controller's firing point. Each shot plays the turret's
 * Animation if there is one, and Reload only plays the reload sound.
 */
using UnityEngine;

public class TurelScript : MonoBehaviour
{
    private  float angle = 0;

    public Transform ShootPoint;

    private CarController _controller;
    private CarController Controller
    {
        get {
            if (_controller == null)
            {
                // The non-generic lookup is cast with as, so Controller is null when no
                // CarController exists above this object, and Start depends on one being there.
                _controller = this.gameObject.GetComponentInParent(typeof (CarController)) as CarController;
            }
            return _controller;
        }
    }

    private Animation _anim;
    private Animation Anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = this.gameObject.GetComponent<Animation>();
            }
            return _anim;
        }
    }

    private float ForvardAngle = 180;

    private float BackAngle = 180;

    private float AngularSpeed = 5;

    Vector3 dir = new Vector3(1, 0, 0);

    void Start()
    {
        Controller.OnShoot += Shoot;
        Controller.ShootPoint = ShootPoint;
    }

    void Shoot()
    {
        if (Anim != null)
        {
            Anim.Play();
        }
    }

    public void Reload()
    {
        Audio.PlayAction(Audio.Action.OnReloadRocket);
    }
}
