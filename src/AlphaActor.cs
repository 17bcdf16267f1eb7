/*
 * Fades the target Image from startColor to finishColor over inTime, holds it for stayTime, fades
 * back over outTime, then invokes callback; Start runs this automatically unless startAutomaticaly
 * is cleared.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class AlphaActor : MonoBehaviour {
	public Image target;
	public float startDelay;
	public UnityEvent callback;
	public bool startAutomaticaly = true;
	public Color startColor = new Color(1, 1, 1, 0);
	public Color finishColor = Color.white;
	public float inTime = 1;
	public float stayTime = 1;
	public float outTime = 1;

	void Start () {
		if(startAutomaticaly){
			Run();
		}
	}
	public void Run(){
		// WaitForSeconds and Time.deltaTime both follow timeScale, so a paused game (timeScale 0)
		// would freeze the fade.
		Time.timeScale = 1;
		StartCoroutine(RunAnim());
	}
	IEnumerator RunAnim(){
		yield return new WaitForSeconds(startDelay);
		float t = 0;
		while (t < inTime) {
			t += Time.deltaTime;
			target.color = Color.Lerp(startColor, finishColor, t / inTime);
			yield return null;
		}
		yield return new WaitForSeconds(stayTime);
		// A negative outTime skips the fade-out, leaving the image at finishColor before the
		// callback fires.
		if(outTime < 0){
			callback.Invoke();
			yield break;
		}
		t = 0;
		while (t < outTime) {
			t += Time.deltaTime;
			target.color = Color.Lerp(finishColor, startColor, t / outTime);
			yield return null;
		}

		t = 0;
		 
		callback.Invoke();
	}
}
