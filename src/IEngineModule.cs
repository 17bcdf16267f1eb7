using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wheels are Rigidbody2D bodies, so the engine acts in 2D physics.
/// </summary>
public interface IEngineModule
{
    /// <summary>
    /// Init module
    /// </summary>
    /// <param name="wheels"> List of wheels where engine applies force</param>
    void Init(List<Rigidbody2D> wheels);
    /// <summary>
    /// Update module value after each level up
    /// </summary>
    /// <param name="coefficient"> Multiplier applied to engine form playerprefs</param>
    void UpdateModuleValue(float coefficient);
    /// <param name="onoff"> 1 start breaking; 0 stop breaking</param>
    void Break(bool onoff);
    /// <summary>
    /// Rotate wheel--apply force to the wheels
    /// </summary>
    /// <param name="direction">1 to move front; -1 to move back</param>
    void Move(float direction);
}
