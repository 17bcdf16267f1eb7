/*
 * Runs two independent looping pools of animated repair effects. When enabled, it collects the
 * Animation on each child of two folder transforms into two lists, hides them all and starts one
 * spawn coroutine per list. Each spawn loop takes the last idle entry out of its list and shows it
 * at a random x between the two markers. A waiting coroutine plays the entry's clip, then hides it
 * and returns it to its list once the clip stops. Spawns are spaced by a random delay between
 * minDelay and maxDelay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class BoosterRepair : MonoBehaviour
{
    //////////////////////////////////////////////////////////////
	//Public
	//////////////////////////////////////////////////////////////
	
	public Transform firstAnimFolder, secondAnimFolder;
	public Transform markerLeft, markerRight;
	/// <summary>
	/// Idle pools: an entry sits in its list only while it is hidden and not playing, and OnEnable
	/// rebuilds both lists from the folders' children.
	/// </summary>
	public List<Animation> firstAnims = new List<Animation>();
	public List<Animation> secondAnims = new List<Animation>();
	public float minDelay, maxDelay;
	

	//////////////////////////////////////////////////////////////
	//Unity Callbacks
	//////////////////////////////////////////////////////////////
	
    public void OnEnable()
    {
        // Clearing first keeps a re-enable from adding the same children a second time.
        firstAnims.Clear();
        secondAnims.Clear();

        for (var i = 0; i < firstAnimFolder.childCount; i++)
        {
            var item = firstAnimFolder.GetChild(i);
            firstAnims.Add(item.GetComponent<Animation>());
        }

        for (var i = 0; i < secondAnimFolder.childCount; i++)
        {
            var item = secondAnimFolder.GetChild(i);
            secondAnims.Add(item.GetComponent<Animation>());
        }

        foreach (var firstAnim in firstAnims)
        {
            firstAnim.gameObject.SetActive(false);
        }
        
        foreach (var firstAnim in secondAnims)
        {
            firstAnim.gameObject.SetActive(false);
        }

        StartAnimations();
    }

    void OnDisable()
    {
        
    }



    //////////////////////////////////////////////////////////////
	//Private
	//////////////////////////////////////////////////////////////
	
	private void StartAnimations()
	{
        StartCoroutine(SpawnCycleFirst());
        StartCoroutine(SpawnCycleSecond());
    }

    /// <summary>
    /// Never ends on its own. With an empty pool it checks again each frame, so it resumes as soon
    /// as a played entry is handed back.
    /// </summary>
    IEnumerator SpawnCycleFirst()
    {
        while (true)
	    {
	        if (firstAnims.Count == 0)
	        {
	            yield return null;
	            continue;
	        }
	        
	        var anim = firstAnims.Last();
            // A destroyed entry is dropped from the pool before the loop moves on.
            if(!anim) { firstAnims.RemoveAt(firstAnims.Count - 1); continue; }
	        // Taking the entry out of the pool before it plays keeps the next pass from picking an
	        // effect that is still running.
	        firstAnims.Remove(anim);
            StartCoroutine(WaitForAnimationFirst(anim));
	        
		    var delay = Random.Range(minDelay, maxDelay);
		    yield return new WaitForSeconds(delay);
		}
		
		
    }
    
    IEnumerator WaitForAnimationFirst(Animation anim)
    {
 	    anim.gameObject.SetActive(true);
 	    
 	    // Only x is random. The y comes from markerLeft and the effect keeps its own z, so
 	    // markerRight only bounds the range.
 	    var xPos = Random.Range(markerLeft.position.x, markerRight.position.x);
 	    anim.transform.position = new Vector3(xPos, markerLeft.position.y, anim.transform.position.z);
        anim.Play("repair_2_new");
        while (anim.isPlaying)
	    {
	        yield return null;
	    }
        anim.gameObject.SetActive(false);
        firstAnims.Add(anim);
    }

    IEnumerator SpawnCycleSecond()
    {
        while (true)
	    {
	        if (secondAnims.Count == 0)
	        {
	            yield return null;
	            continue;
	        }
	        
	        var anim = secondAnims.Last();
            if(!anim) { secondAnims.RemoveAt(secondAnims.Count - 1); continue; }
	        secondAnims.Remove(anim);
            StartCoroutine(WaitForAnimationSecond(anim));
	        
		    var delay = Random.Range(minDelay, maxDelay);
		    yield return new WaitForSeconds(delay);
		}
    }
    
    /// <summary>
    /// Same as WaitForAnimationFirst, but it plays a different clip and hands the entry back to the
    /// second pool.
    /// </summary>
    IEnumerator WaitForAnimationSecond(Animation anim)
    {
 	    anim.gameObject.SetActive(true);
 	    
 	    var xPos = Random.Range(markerLeft.position.x, markerRight.position.x);
 	    anim.transform.position = new Vector3(xPos, markerLeft.position.y, anim.transform.position.z);
        anim.Play("repair_3_new");
        while (anim.isPlaying)
	    {
	        yield return null;
	    }
        anim.gameObject.SetActive(false);
        secondAnims.Add(anim);
    }
}
