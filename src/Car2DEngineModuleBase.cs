using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the wheels: each Move speeds them up by Torque per second, up to MaxSpeed. The brake
/// holds them still.
/// </summary>
public class Car2DEngineModuleBase : MonoBehaviour
{
    public bool moduleEnabled = true;
    public float MaxSpeed;
    public float Torque;

    private List<Rigidbody2D> _wheels = new List<Rigidbody2D>();
    private bool _break;

    public void Init(List<Rigidbody2D> wheels)
    {
        _wheels = wheels;
    }

    /// <param name="direction">1 to move forward, -1 back</param>
    public void Move(float direction)
    {
        if (!moduleEnabled || _break)
            return;

        foreach (var wheel in _wheels)
        {
            float speed = Mathf.Clamp(wheel.velocity.x + direction * Torque * Time.deltaTime, -MaxSpeed, MaxSpeed);
            wheel.velocity = new Vector2(speed, wheel.velocity.y);
        }
    }

    public void Break(bool enable)
    {
        _break = enable;
        if (!enable)
            return;

        foreach (var wheel in _wheels)
        {
            wheel.velocity = new Vector2(0, wheel.velocity.y);
        }
    }
}
