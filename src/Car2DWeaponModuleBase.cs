using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Aims and fires for a car or Bob. Targets are the enemies in range, nearest first. After a shot
/// the weapon waits PauseTime before canShoot is back; the Barrel shows the reload.
/// </summary>
public class Car2DWeaponModuleBase : MonoBehaviour
{
    public bool moduleEnabled = true;
    public bool canShoot = true;
    public float PauseTime;
    public float Distance;
    public float StartPower;
    public List<Transform> Targets = new List<Transform>();

    private Barrel _barrel;
    private Transform _muzzle;
    private Action _shootCallback;
    private float _pauseTimer;

    public Barrel _Barrel
    {
        get
        {
            if (_barrel == null)
                _barrel = gameObject.AddComponent<Barrel>();
            return _barrel;
        }
    }

    /// <summary>A fresh list of the live targets, nearest to the muzzle first.</summary>
    public List<Transform> ClosestTargets
    {
        get
        {
            return Targets.Where(t => t != null && t.gameObject.activeSelf)
                .OrderBy(t => (t.position - _muzzle.position).magnitude).ToList();
        }
    }

    public Transform Target
    {
        get { return ClosestTargets.FirstOrDefault(); }
    }

    public void Init(Transform muzzle, Action barrelcallback, Action shootcallback)
    {
        _muzzle = muzzle;
        _Barrel.callback = barrelcallback;
        _shootCallback = shootcallback;
    }

    public void AddTarget(Transform target)
    {
        Targets.Add(target);
    }

    /// <summary>The nearest live target ahead of the given projectile, or null.</summary>
    public Transform GetFrontTarget(Transform item)
    {
        return ClosestTargets.FirstOrDefault(t => t.position.x > item.position.x);
    }

    /// <summary>
    /// Puts the item at the muzzle (the own muzzle when zero) and pushes it with shottingForce
    /// times force (StartPower when null).
    /// </summary>
    public void Fire(Transform item, Vector3 muzzle, Vector2 shottingForce, float? force = null)
    {
        if (!moduleEnabled)
            return;

        item.position = muzzle == Vector3.zero ? _muzzle.position : muzzle;
        var body = item.GetComponent<Rigidbody2D>();
        if (body != null)
            body.AddForce(shottingForce * (force ?? StartPower), ForceMode2D.Impulse);

        _Barrel.Value = 0;
        if (_shootCallback != null)
            _shootCallback();
    }

    void Update()
    {
        if (canShoot)
            return;

        _pauseTimer += Time.deltaTime;
        if (_pauseTimer >= PauseTime)
        {
            _pauseTimer = 0;
            canShoot = true;
        }
    }
}
