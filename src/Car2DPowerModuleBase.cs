using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turbo or jump: pushes every body with Power turned by Angle degrees, scaled by its mass. A held
/// push drains the Barrel and stops when it is empty; an impulse is one push per use.
/// </summary>
public class Car2DPowerModuleBase : MonoBehaviour
{
    public bool moduleEnabled = true;
    public Vector2 Power;
    public float Angle;
    public ForceMode2D _forceMode = ForceMode2D.Force;

    private Barrel _barrel;
    private List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
    private bool _using;

    public Barrel _Barrel
    {
        get
        {
            if (_barrel == null)
                _barrel = gameObject.AddComponent<Barrel>();
            return _barrel;
        }
    }

    public void Init(List<Rigidbody2D> bodies, Action callback)
    {
        _bodies = bodies;
        _Barrel.callback = callback;
    }

    public void UsePower(bool use)
    {
        _using = use && moduleEnabled;
        if (_using && _forceMode == ForceMode2D.Impulse)
        {
            Push();
            _using = false;
        }
        _Barrel.Use(_using);
    }

    void FixedUpdate()
    {
        if (_using && _Barrel.Value > 0)
            Push();
    }

    private void Push()
    {
        Vector3 force = Quaternion.Euler(0, 0, Angle) * new Vector3(Power.x, Power.y, 0);
        foreach (var body in _bodies)
        {
            body.AddForce(new Vector2(force.x, force.y) * body.mass, _forceMode);
        }
    }
}
