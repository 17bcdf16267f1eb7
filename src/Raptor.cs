/*
 * On enable, locks rotation on the player and car bodies, sets the animator's "Landed" flag and
 * registers with the car through PublishForJump. It also subscribes to the car's OnDie event and
 * unsubscribes on disable. Update passes vertical velocity and absolute horizontal speed to the
 * animator.
 */
using UnityEngine;

public class Raptor : MonoBehaviour 
{
    public PlayerController bob;
    public CarController car;
    public Animation raptorAnim;
    
    public Animator animator;
    
    void OnEnable()
    {
        bob.GetComponent<Rigidbody2D>().fixedAngle = true;
        car.GetComponent<Rigidbody2D>().fixedAngle = true;

        SetJumpInfo(true);

    	car.PublishForJump(this);

        car.OnDie += OnCarDie;
    }

    void OnDisable()
    {
        car.OnDie -= OnCarDie;
    }

    void OnCarDie(){
        
    }

    void Update(){
        
        animator.SetFloat("VelocityY", car.Body.velocity.y);
        animator.SetFloat("Speed", Mathf.Abs(car.Body.velocity.x));
    }

    public void SetJumpInfo(bool isJumping){
        animator.SetBool("Landed", isJumping);
    }
} 
