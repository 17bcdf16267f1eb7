/*
 * Serves as the abstract base for a 2D car and routes each setup and control call to a module
 * component on the same GameObject. Each module property finds its component on first use, adds
 * one when none exists, and caches it. Setting Enabled writes the flag to the weapon, health,
 * engine, turbo, jump and suspension modules, adding any that are absent. The Init methods pass
 * bodies, wheels and callbacks to the modules, and the action methods then forward input to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Car2DController : MonoBehaviour, ICarControlls
{
    [HideInInspector]
    Car2DEngineModuleBase _enginemodule;
    [HideInInspector]
    Car2DHealthModuleBase _healthmodule;
    [HideInInspector]
    Car2DSuspensionModuleBase _suspensionmodule;
    [HideInInspector]
    Car2DPowerModuleBase _turbomodule;
    [HideInInspector]
    Car2DPowerModuleBase _jumpmodule;
    [HideInInspector]
    Car2DWeaponModuleBase _bombmodule;
    [HideInInspector]
    Car2DAnimatorSkiner _skinerModule;



    #region Свойства
    public virtual Car2DEngineModuleBase EngineModule
    {
        get
        {
            // Unity's overloaded null check treats a destroyed component as null, so a destroyed
            // module is looked up or added again here.
            if (_enginemodule == null)
                _enginemodule = gameObject.GetComponent<Car2DEngineModuleBase>();

            if (_enginemodule == null)
                _enginemodule = gameObject.AddComponent<Car2DEngineModuleBase>();


            return _enginemodule;
        }

    }
    public virtual Car2DHealthModuleBase HealthModule
    {
        get
        {
            if (_healthmodule == null)
                _healthmodule = gameObject.GetComponent<Car2DHealthModuleBase>();

            if (_healthmodule == null)
                _healthmodule =  gameObject.AddComponent<Car2DHealthModuleBase>();

            return _healthmodule;
        }
    }
    public virtual Car2DSuspensionModuleBase SuspensionModule
    {
        get
        {
            if (_suspensionmodule == null)
                _suspensionmodule = gameObject.GetComponent<Car2DSuspensionModuleBase>();

            if (_suspensionmodule == null)
                _suspensionmodule = gameObject.AddComponent<Car2DSuspensionModuleBase>();

            return _suspensionmodule;
        }
    }
    public virtual Car2DPowerModuleBase TurboModule
    {
        get
        {
            if (_turbomodule == null)
                _turbomodule = gameObject.GetComponent<Car2DPowerModuleBase>();

            if (_turbomodule == null)
                _turbomodule = gameObject.AddComponent<Car2DPowerModuleBase>();

            return _turbomodule;
        }
    }
    public virtual Car2DPowerModuleBase JumpModule
    {
        get
        {
            if (_jumpmodule == null)
                _jumpmodule = gameObject.GetComponent<Car2DPowerModuleBase>();

            if (_jumpmodule == null)
                _jumpmodule = gameObject.AddComponent<Car2DPowerModuleBase>();

            return _jumpmodule;
        }
    }
    public virtual Car2DWeaponModuleBase WeaponModule
    {
        get
        {
            if (_bombmodule == null)
                _bombmodule = gameObject.GetComponent<Car2DWeaponModuleBase>();

            if (_bombmodule == null)
                _bombmodule = gameObject.AddComponent<Car2DWeaponModuleBase>();

            return _bombmodule;
        }
    }
    public virtual Car2DAnimatorSkiner SkinerModule
    {
        get
        {
            // Uses the same find-or-add pattern, with the add nested under the failed lookup.
            if (_skinerModule == null)
            {
                _skinerModule = gameObject.GetComponent<Car2DAnimatorSkiner>();

                if(_skinerModule == null) {
                    _skinerModule = gameObject.AddComponent<Car2DAnimatorSkiner>();
                }
            }


            return _skinerModule;
        }
    }
    #endregion

    /// <summary>
    /// This is the backing flag; writing it directly skips passing the state to the modules.
    /// </summary>
    public bool _enabled;
    public virtual bool Enabled
    {
        get {
            return _enabled;
        }
        set
        {
            bool value2;
            _enabled = value2 = value;
            WeaponModule.moduleEnabled= value2;
            HealthModule.moduleEnabled= value2;
        
            EngineModule.moduleEnabled = value2;
            TurboModule.moduleEnabled = value2;
            JumpModule.moduleEnabled = value2;
            SuspensionModule.moduleEnabled = value2;


        }
    }

    #region Действия

    #region Health

    /// <summary>Инициализация отрисовки здоровья</summary>
    public virtual void InitHealth(Action<float> onHullDamaged, System.Action barChanged)
    {
        HealthModule.Init(onHullDamaged, barChanged);
    }

    /// <summary>Увеличить здоровье</summary>
    public void IncreaseHealth(int percent)
    {
        HealthModule.IncreaseHealth(percent);
    }

    public virtual void ChangeHealth(float value)
    {
        HealthModule.ChangeHealth(value);
    }

    #endregion

    #region Skiner
    public virtual void InitSkiner()
    {
        SkinerModule.Init();
    }
    /// <summary>
    /// Сменить ознос на - определенный итем
    /// </summary>
    public void ChangeSkin(int progres, string name, string effectname = null)
    {
        SkinerModule.ChangeProgres(progres, name, effectname);
    }

    #endregion

    #region Engine
    /// <summary>Инициализация колес для движка</summary>
    public virtual void InitEngine(List<Rigidbody2D> wheels)
    {
        EngineModule.Init(wheels);
    }

    public virtual void Accelerate(float direction)
    {
        EngineModule.Move(direction);
    }

    public virtual void Break(bool enable)
    {
        EngineModule.Break(enable);
    }
    #endregion

    #region susspenion

    /// <summary>Инициализация подвески</summary>
    public virtual void InitSuspension(Rigidbody2D body, List<Rigidbody2D> wheels)
    {
        SuspensionModule.Init(body, wheels);
    }

    public virtual void Rotate(float direction)
    {
        SuspensionModule.Rotate(direction);
    }

    /// <summary>
    /// Holds the handle of the latest shake coroutine; starting a new shake overwrites it, so
    /// Shake(false) stops only the most recently started one.
    /// </summary>
    Coroutine _shakeRoutine;

    public void Shake(bool enable = true)
    {
        if (enable)
        {
            // The coroutine runs on this controller, so it also ends if this GameObject is
            // deactivated or destroyed.
            _shakeRoutine = StartCoroutine(SuspensionModule.Shake());
        }
        else
        {
            // Stopping without a prior start does nothing, and the handle is not cleared
            // afterwards.
            if (_shakeRoutine != null)
                StopCoroutine(_shakeRoutine);
        }
    }

    #endregion

    #region Turbope
    public virtual void InitTurbo(List<Rigidbody2D> bodyes, Action callback)
    {
        TurboModule.Init(bodyes, callback);
    }

    public virtual void Turbo(bool Use)
    {
        TurboModule.UsePower(Use);
    }

    #endregion

    #region Jump
    public virtual void InitJump(List<Rigidbody2D> bodyes, Action callback)
    {
        JumpModule.Init(bodyes, callback);
    }

    public virtual void Jump(bool Use)
    {
        JumpModule.UsePower(Use);
    }
    #endregion

    #region Bomb
    public virtual void InitWeapon(Transform muzzle, System.Action barrelcallback, System.Action shootcallback)
    {
        WeaponModule.Init(muzzle, barrelcallback, shootcallback);
    }

    public virtual void Fire(Transform item)
    {
        // Uses a zero muzzle position and direction and passes no force value.
        Fire(item,Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// force is nullable so callers can omit it; null is forwarded unchanged.
    /// </summary>
    public virtual void Fire(Transform item,Vector3 muzzle, Vector2 dir, float? force = null)
    {
        WeaponModule.Fire(item, muzzle, dir, force);
    }
    #endregion

    #endregion
}
