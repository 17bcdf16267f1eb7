/*
 * Spins the object around its Z axis at a speed picked at random from a configured list each time
 * it is enabled.
 */
using System;
using UnityEngine;

public class ParallaxItemRotator : MonoBehaviour 
{
    public float[] rotationSpeeds;

    private float _rotationSpeed = 0.0f;

    private Transform _myTransform;

    private void OnEnable()
    {
        _myTransform = transform;

        // With no speeds to pick from, the component disables itself and Update stops running.
        if (rotationSpeeds.Length == 0)
        {
            enabled = false;
            return;
        }

        // instantly alter a rotation speed just before spawn
        int rand = UnityEngine.Random.Range(0, rotationSpeeds.Length);

        _rotationSpeed = rotationSpeeds[rand];
    }

	// Update is called once per frame
    void Update () 
	{
        // The speed is in degrees per second, and scaling by deltaTime keeps the spin independent
        // of frame rate.
        _myTransform.eulerAngles = new Vector3(_myTransform.eulerAngles.x,
                                               _myTransform.eulerAngles.y,
                                               _myTransform.eulerAngles.z + _rotationSpeed * Time.deltaTime);
	}
}
