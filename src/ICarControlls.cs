/*
 * Car control contract: driving axes, turbo and jump toggles, and firing.
 */
using UnityEngine;

//basic interface for CarControll
public interface ICarControlls
{
    void Accelerate(float direction);
    void Rotate(float direction);
    void Turbo(bool Use);
    void Jump(bool USe);
    void Fire(Transform item);
}
