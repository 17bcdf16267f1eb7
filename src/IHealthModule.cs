using System;
using UnityEngine;

public interface IHealthModule
{
    /// <summary>
    /// Init module
    /// </summary>
    /// <param name="_action"> Method called after updating value</param>
    /// <param name="callback"> Method called when health are out</param>
    void Init(Action<float> _action = null, Action callback = null);
    /// <summary>
    /// Update module value after each level up
    /// </summary>
    /// <param name="hpsetings"> Value form playerprefs where hp is stored</param>
    void UpdateModuleValue(float hpsetings);
    /// <summary>
    /// Restore health on some value
    /// </summary>
    /// <param name="addhealth">Value, using for addition of health</param>
    void IncreaseHealth(int addhealth);
    /// <summary>
    /// Decrease health for somevalue
    /// </summary>
    void ChangeHealth(float dmg);
}
