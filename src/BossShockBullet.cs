/*
 * Moves a shock projectile left every frame. When it touches the player or the car, it spawns an
 * electricity effect and disables rockets for disableRocketsTime on whichever one the player is
 * using. It then deactivates itself.
 */
using UnityEngine;


public class BossShockBullet : MonoBehaviour {

    public float speed;

    public float disableRocketsTime;

    float damage;
    float height;

    private void OnEnable()
    {
    }

    public void Init(int type) {

    }


    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.CompareTag("Player") || collider.gameObject.CompareTag("CarMain"))
        {
            var effect = Pool.Animate(Pool.Particles.electricityShock, transform.position);
            // The effect is passed only to the car, while the on-foot player gets the duration
            // alone.
            if (RaceLogic.instance.player.IsInCar)
            {
                RaceLogic.instance.car.TakeShockBullet(disableRocketsTime, effect);
            }
            else
            {
                RaceLogic.instance.player.TakeShockBullet(disableRocketsTime);
            }
            gameObject.SetActive(false);
        }
    }


    void Update () {
        // Translate works in local space, so a rotated bullet travels along its own negative x
        // axis.
        transform.Translate(new Vector3(-speed * Time.deltaTime, 0));
	}
}
