/*
 * Keeps a static flag true for _timeNeeded seconds after activation, then clears it and
 * deactivates; the flag is shared, so the first instance to time out clears it for all.
 */
using UnityEngine;

public class PepperMissiles : MonoBehaviour
{
    public static bool IsPepperMissilesActive;
    private float _timeCounter;
    [SerializeField]
    private float _timeNeeded = 10;

    void OnEnable()
    {
        IsPepperMissilesActive = true;
        _timeCounter = 0;
    }

    void Update()
    {
        _timeCounter += Time.deltaTime;
        if (_timeCounter > _timeNeeded)
        {
            IsPepperMissilesActive = false;
            gameObject.SetActive(false);
        }
    }
}
