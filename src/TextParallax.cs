/*
 * Pans and zooms an orthographic camera on the same object. Two touches pinch-zoom, one moving
 * touch drags, and the input axes shift the position. Start must run first to cache the camera and
 * its base size.
 */
using UnityEngine;

public class TextParallax : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		cam = gameObject.GetComponent<Camera>();
		startsize = cam.orthographicSize;
	}
	private float startsize;
	private float startdistance;
	private bool doubletouch;
	private Camera cam;

	public float speed =0.1f;

	// Update is called once per frame
	void Update () {
		if (Input.touchCount >=2 ){
			Vector2 f1 = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
			Vector2 f2 = cam.ScreenToWorldPoint(Input.GetTouch(1).position);
			if (!doubletouch){
				startdistance = Vector2.Distance(f1, f2);
				doubletouch = true;
			} 
			float currentdistance = Vector2.Distance(f1, f2)-startdistance;
			// Spreading the fingers 20 units beyond their starting gap gives startsize minus 2,
			// kept between 5 and 50.
			cam.orthographicSize = Mathf.Clamp(startsize-currentdistance/10,5f,50f);
		} else { 
			

			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved){
				var finger = Input.GetTouch(0).deltaPosition;
				// The delta is negated, so the view moves opposite to the finger.
				transform.Translate(-finger.x*speed,-finger.y*speed,0);
			} 	
      else 
			{
				// With no pinch or drag, the next pinch records a fresh start distance and base
				// size.
				doubletouch = false;
				startsize = cam.orthographicSize;
			}

		}

		if (Mathf.Abs(Input.GetAxis("Vertical")) > 0 || Mathf.Abs(Input.GetAxis("Horizontal")) > 0){
      transform.position += new Vector3(1f*Input.GetAxis("Horizontal"), 1f*Input.GetAxis("Vertical"),0);
		}
	}

}
