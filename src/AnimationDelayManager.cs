/*
 * Repeatedly waits a random time between minimumDelay and maximumDelay, optionally sets a random Z
 * rotation, then plays a clip on the assigned Animation. The loop runs as a coroutine started in
 * OnEnable and stopped in OnDisable, so enabling the object again restarts it from a fresh random
 * delay.
 */
using UnityEngine;
using System.Collections;

public class AnimationDelayManager : MonoBehaviour
{

    public Animation animation;
    [Header("[If empty -> default clip]")]
    public string animationName = string.Empty;

    [Header("[Random time]")]
    public bool useAnimation;
    public float minimumDelay;
    public float maximumDelay = 1;

    [Header("[Random rotation]")]
    public bool useRotation;
    public float minimumAngle = 1;
    public float maximumAngle = 1;

    private Coroutine _cycle;


    void OnEnable()
    {
        _cycle = StartCoroutine(Cycle());
    }

    void OnDisable()
    {
        StopCoroutine(_cycle);
    }


    IEnumerator Cycle()
    {
        while (true)
        {
            // Float Random.Range includes both ends, so with the defaults 0 and 1 the wait lies
            // anywhere from 0 to 1 second.
            var delay = Random.Range(minimumDelay, maximumDelay);
            yield return new WaitForSeconds(delay);

            if (useRotation)
            {
                var rotateAngle = Random.Range(minimumAngle, maximumAngle);
                transform.eulerAngles = new Vector3(0, 0, rotateAngle);
            }

            // When the default clip plays, this extra wait stays 0, so the next random delay
            // begins right after Play is called.
            var delayAnimation = 0f;
            if (!string.IsNullOrEmpty(animationName))
            {
                animation.Play(animationName);
                // The wait uses the length of the named clip that was played.
                delayAnimation = animation[animationName].length;
            }
            else
            {
                animation.Play();
            }

            yield return new WaitForSeconds(delayAnimation);
        }
    }
}
