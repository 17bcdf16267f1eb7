/*
 * Grows a UI element after a delay: on enable it waits timePause seconds, then over timeScale
 * seconds scales it from 1 to maxScale while raising it from 0 to Bottom; Close restores both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScaleGameMan : MonoBehaviour {

	public float timePause = 1;
	public float timeScale = 1;
	public float maxScale = 1.35f;
	public float Bottom = 20;
	
	void OnEnable() {
		StartCoroutine(Pause());
		
	}

	IEnumerator Pause() {
		
		float t = timePause;
		while (t > 0) {
			t -= Time.deltaTime;
			yield return null;
		}
		StartCoroutine(Scale());
	}

	
	IEnumerator Scale() {
		float t = 0;
		while (t < timeScale)
		{
			t += Time.deltaTime;
			// X and y scale share one lerp factor; the x position is held at the element's own
			// width while y rises.
			transform.localScale = new Vector3(Mathf.Lerp(1, maxScale, t / timeScale),
                Mathf.Lerp(1, maxScale, t / timeScale), transform.localScale.z);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
                Mathf.Lerp(0f, Bottom, t/timeScale));
			yield return null;
		}
	}
	
	public void Close() {
		transform.localScale = new Vector3(1,1,0);
		GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0f);
	}
	
}
