/*
 * Pulses a UI element: Shaking jumps it to maxScale, holds it there for time seconds, then eases
 * it back to 1 over timeScale seconds.
 */
using System.Collections;
using UnityEngine;

public class ShakingCoins : MonoBehaviour
{

    private Vector3 starVector;

    public float time = 1, widthShake = 2;
    public float timeScale = 1, maxScale = 1.2f;

    private IEnumerator shake = null, scale = null;
    private bool flag = true;

    public void OnEnable()
    {
        starVector = GetComponent<RectTransform>().localScale;
    }

    public void Shaking()

    {
        // Calls during the hold are ignored; a call while easing starts a new pulse, and Scale
        // stops once it sees shake set again.
        if (shake == null)
        {
            shake = Shake();
            StartCoroutine(shake);
        }
    }

    IEnumerator Shake()                        
    {
        GetComponent<RectTransform>().localScale = new Vector3(maxScale, maxScale);
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            yield return null;
        }
        shake = null;
        if (scale == null)
        {
            scale = Scale();
            StartCoroutine(scale);
        }

    }

    IEnumerator Scale()
    {
        float t = 0;
        // Ending early on a new pulse leaves the fresh Shake in control of the scale instead of
        // both writing it.
        while (t < timeScale && shake == null)
        {
            t += Time.deltaTime;
            GetComponent<RectTransform>().localScale = new Vector3
                (Mathf.Lerp(maxScale, 1, t / timeScale),
                Mathf.Lerp(maxScale, 1, t / timeScale), transform.localScale.z);
            yield return null;
        }
        scale = null;
    }

    public void Update()
    {
        // Holding T repeats the pulse every frame.
        if (Input.GetKey(KeyCode.T))
        {
            Shaking();
        }
    }
}
