/*
 * While the mouse button or a touch is held, moves this object in the direction of the pointer
 * from the screen centre. It then puts the main camera 10 units above the ground found below or
 * above the object. Start disables the camera's CarFollow so that it does not override this
 * placement.
 */
using UnityEngine;

public class InputTouchMoveFromCenter : MonoBehaviour
{
    public int speed = 30;
    void Start()
    {
        CarFollow cf = Camera.main.gameObject.GetComponent<CarFollow>();
        cf.enabled = false;
    }

    void Update()
    {
        Input.simulateMouseWithTouches = true;
        Vector3 p = Vector3.one;
        if (Input.GetMouseButton(0))
        {
            p = Input.mousePosition;
            float centerX = Screen.width;
            float centerY = Screen.height;
            
            // Dividing by the full screen size gives 0..1 on each axis, with 0.5 at the centre.
            Vector3 force = new Vector3((getForceO1(p.x / centerX)), (getForceO1(p.y / centerY)));
            transform.position += force * speed * Time.deltaTime;
            float y = 0;
            // The raycast looks down first and up only on a miss. If both miss, y stays 0.
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), -Vector2.up, 3000, 1 << LayerMask.NameToLayer("Ground"));
            if (hit.collider != null)
            {
                y = hit.point.y;
            }
            else
            {
                hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), Vector2.up, 3000, 1 << LayerMask.NameToLayer("Ground"));
                if (hit.collider != null)
                {
                    y = hit.point.y;
                }
            }
            Camera.main.transform.position = new Vector3(transform.position.x, y + 10, -10);
        }
    }

    /// <summary>
    /// Maps 0..1 to -1..1 with 0 at the centre. For example, 0.25 becomes -0.5 and 0.75 becomes
    /// 0.667, while 0 and 1 give -1 and 1.
    /// </summary>
    private float getForceO1(float screenPointAspect)
    {
        float force = screenPointAspect;

        if (force < 0.5)
        {
            force *= 2;
        }
        else
        {
            force = ((0.5f / force) - 0.5f) * 2;
        }
        force = 1 - force;
        if (screenPointAspect < 0.5)
        {
            force *= -1;
        }
        return force;
    }
}
