/*
 * Watches a parachute object. Once the parachute is hidden or this component is disabled, it
 * spawns a pooled scrap animation at the parachute's position once per enable, plays it, and
 * deactivates it when it ends.
 */
using UnityEngine;
using System.Collections;

public class BoosterParachute : MonoBehaviour {

	public DistanceJoint2D	joint;
	public GameObject 		parachute;
	private Animation 		anim;

	private bool 			_spawnedScraps;

	private bool 			_isEnabled = true;

	void OnEnable ()
	{
		_spawnedScraps = false;
		_isEnabled = true;
		joint.enabled = false;
		joint.enabled = true;
	}
	
	void Update ()
	{
		// _isEnabled and _spawnedScraps both stop repeat spawns, and OnEnable resets both when the
		// object is reused.
		if (_isEnabled == false)
			return;

		if (parachute.activeSelf) {
			return;
		}

		if (_spawnedScraps) {
			return;
		}

		SpawnScraps ();
	}

	void OnDisable ()
	{
		if (_spawnedScraps) {
			return;
		}

		SpawnScraps ();
	}
	
	void SpawnScraps ()	
	{
		if (_spawnedScraps) {
			return;
		}

		_spawnedScraps = true;
		GameObject obj = Pool.Animate (Pool.Name (Pool.Objects.BallAnimWrapper), parachute.transform.position);
		_isEnabled = false;
		// The coroutine runs on Game.instance because SpawnScraps can be reached from OnDisable,
		// and Unity cannot start a coroutine on a disabled or inactive object.
		Game.instance.StartCoroutine (ShowAnimation (obj));
	}
	
	IEnumerator ShowAnimation (GameObject obj)
	{
		if (obj && obj.activeSelf) {
			anim = obj.GetComponentInChildren<Animation> ();
			
			if (anim) {
				anim.Play ("parasute_scraps");
				// Waits frame by frame; the checks end the loop if the pooled object is
				// deactivated or destroyed mid-animation.
				while (anim && anim.gameObject.activeSelf && anim.isPlaying) {
					yield return 0;
				}
			}
			
			if(obj)
				obj.SetActive (false);
		}
	}
}
