/*
 * Each frame pushes its Rigidbody2D by the raw input axes, vertically ten times harder than
 * horizontally.
 */
using UnityEngine;

public class SphereController : MonoBehaviour
{
    void Update()
    {
			this.gameObject.GetComponent <Rigidbody2D> ().AddForce (Vector2.right * Input.GetAxisRaw ("Horizontal")*10000);
			this.gameObject.GetComponent <Rigidbody2D> ().AddForce (Vector2.up * Input.GetAxisRaw ("Vertical") * 100000);
    }
}
