using System;
using UnityEngine;

/// <summary>
/// Health kept in a Barrel. The barrel's callback hears every change; the hull action gets the
/// health left in percent.
/// </summary>
public class Car2DHealthModuleBase : MonoBehaviour, IHealthModule
{
    public bool moduleEnabled = true;
    public Barrel _barrel;

    private Action<float> _onHullChanged;

    public Barrel _Barrel
    {
        get
        {
            if (_barrel == null)
                _barrel = gameObject.AddComponent<Barrel>();
            return _barrel;
        }
    }

    public void Init(Action<float> _action = null, Action callback = null)
    {
        _onHullChanged = _action;
        _Barrel.callback = callback;
    }

    /// <summary>An upgrade gives a new full health.</summary>
    public void UpdateModuleValue(float hpsetings)
    {
        _Barrel.MaxValue = hpsetings;
        _Barrel.Value = hpsetings;
    }

    /// <summary>Adds a percent of the maximum; a negative percent takes it away.</summary>
    public void IncreaseHealth(int addhealth)
    {
        _Barrel.Increase((float)addhealth);
        HullChanged();
    }

    public void ChangeHealth(float dmg)
    {
        _Barrel.Value = Mathf.Clamp(_Barrel.Value + dmg, 0, _Barrel.MaxValue);
        HullChanged();
    }

    private void HullChanged()
    {
        if (_onHullChanged != null)
            _onHullChanged(_Barrel.Value / _Barrel.MaxValue * 100f);
    }
}
