/*
 * Runs a pool of child Animation objects. On enable it collects the Animation of every child of
 * firstAnimFolder and hides them all. A looping coroutine then takes the last pooled animation,
 * places it at a random height between markerDown and markerUp, and plays it. It waits a random
 * delay before taking the next one. Each played animation hides itself and returns to the list
 * when it finishes, so the list is a free pool shared by the spawn loop and the per-animation
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoosterturboNew : MonoBehaviour
{
    public Transform firstAnimFolder;

    public Transform markerUp;
    public Transform markerDown;

    public float minDelay;
    public float maxDelay;

    public List<Animation> firstAnims = new List<Animation>();

    public void OnEnable()
    {
        // The pool is rebuilt from the folder's current children on each enable, so entries left
        // from an earlier run are dropped.
        firstAnims.Clear();
        for (int i = 0; i < firstAnimFolder.childCount; i++)
        {
            var child = firstAnimFolder.GetChild(i);
            firstAnims.Add(child.GetComponent<Animation>());
        }

        foreach (var firstAnim in firstAnims)
        {
            firstAnim.gameObject.SetActive(false);
        }

        StartAnimations();
    }

    private void StartAnimations()
    {
        StartCoroutine(SpawnCycleFirst());
    }

    private IEnumerator SpawnCycleFirst()
    {
        while (true)
        {
            // When every animation is in flight, wait one frame and check again; finished
            // animations refill the list.
            if (firstAnims.Count == 0)
            {
                yield return 0;
            }
            else
            {
                var addAnim = firstAnims.Last();

                // A destroyed entry is dropped with no delay, and the loop retries with the next
                // last element.
                if (!addAnim)
                {
                    firstAnims.RemoveAt(firstAnims.Count - 1);
                    continue;
                }
                firstAnims.Remove(addAnim);
                StartCoroutine(WaitForAnimationFirst(addAnim));

                // The delay is random between minDelay and maxDelay. With 0.5 and 2, launches come
                // between half a second and two seconds apart.
                var ysh = Random.Range(minDelay, maxDelay);
                yield return new WaitForSeconds(ysh);
            }
        }
    }

    private IEnumerator WaitForAnimationFirst(Animation anim)
    {
        anim.gameObject.SetActive(true);

        // Height is random between the two markers, and X is always markerDown's, so every launch
        // starts on one vertical line.
        var rndY = Random.Range(markerDown.position.y, markerUp.position.y);
        anim.transform.position = new Vector3(markerDown.position.x, rndY, anim.transform.position.z);
        anim.Play("turbo_2_new");

        while (anim.isPlaying)
        {
            yield return 0;
        }
        
        anim.gameObject.SetActive(false);

        // The animation is appended at the end, and the spawn loop takes Last, so the most
        // recently finished animation is reused first.
        firstAnims.Add(anim);
    }
}
