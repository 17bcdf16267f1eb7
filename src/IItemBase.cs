using UnityEngine;

/// <summary>
/// A pooled projectile (rocket, bullet, laser, mine): the pool sets its stats, the shooter sends it
/// off with Go.
/// </summary>
public interface IItemBase
{
    Transform transform { get; }

    float Damage { get; set; }
    float Speed { get; set; }
    float BodySpeed { get; set; }
    float AngularSpeed { get; set; }
    float FlyTime { get; set; }
    float Radius { get; set; }
    float Force { get; set; }

    /// <summary>Starts the flight; dir is the target to home on, or null to fly straight.</summary>
    void Go(Transform dir = null);
}
