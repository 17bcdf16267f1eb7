using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the car's masses, springs and wheel grip, and turns the body in the air.
/// </summary>
public class Car2DSuspensionModuleBase : MonoBehaviour
{
    public bool moduleEnabled = true;
    public float BodyMass;
    public float WheelMass;
    public float SpringMass;
    public float Distance;
    public float Frequency;
    public float Damping;
    public float WheelsFriction;
    public float RotationAcceleration;

    private Rigidbody2D _body;

    /// <summary>
    /// Every SpringJoint2D of the car takes the spring values; the body it sits on weighs
    /// SpringMass.
    /// </summary>
    public void Init(Rigidbody2D body, List<Rigidbody2D> wheels)
    {
        _body = body;
        body.mass = BodyMass;
        foreach (var spring in GetComponentsInChildren<SpringJoint2D>())
        {
            spring.distance = Distance;
            spring.frequency = Frequency;
            spring.dampingRatio = Damping;
            spring.GetComponent<Rigidbody2D>().mass = SpringMass;
        }
        var grip = new PhysicsMaterial2D { friction = WheelsFriction };
        foreach (var wheel in wheels)
        {
            wheel.mass = WheelMass;
            foreach (var tyre in wheel.GetComponentsInChildren<CircleCollider2D>())
                tyre.sharedMaterial = grip;
        }
    }

    /// <param name="direction">1 turns the nose up, -1 down, 0 leaves it</param>
    public void Rotate(float direction)
    {
        if (moduleEnabled)
            _body.AddTorque(direction * RotationAcceleration);
    }

    /// <summary>Bounces the body up and down for a few physics steps.</summary>
    public IEnumerator Shake()
    {
        for (int i = 0; i < 6; i++)
        {
            _body.AddForce(Vector2.up * (i % 2 == 0 ? 1 : -1) * _body.mass, ForceMode2D.Impulse);
            yield return new WaitForFixedUpdate();
        }
    }
}
