/*
 * At each random interval between minimumDelay and maximumDelay, sets the object's rotation to a
 * random Z angle, looping from OnEnable until OnDisable stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class AnimationRotateManager : MonoBehaviour
{

    public Animation animation;

    [Header("[Random time]")]
    public float minimumDelay;
    public float maximumDelay = 1;

    [Header("[Random rotation]")]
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
            var delay = Random.Range(minimumDelay, maximumDelay);
            yield return new WaitForSeconds(delay);

            var angle = Random.Range(minimumAngle, maximumAngle);
            // Replaces the whole rotation, so X and Y are reset to 0 every time.
            transform.eulerAngles = new Vector3(0, 0, angle);
        }
    }
}
