/*
 * When a collider tagged CarMain enters this trigger, moves its CarController to startPos's x and
 * keeps its y.
 */
using UnityEngine;

public class CarTeleport : MonoBehaviour
{
	public Transform startPos;
	
    public void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.CompareTag("CarMain"))
        {
            coll.GetComponentInParent<CarController>().transform.position =
                new Vector2(startPos.position.x, coll.GetComponentInParent<CarController>().transform.position.y);
        }
    }
}
