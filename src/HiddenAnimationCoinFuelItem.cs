/*
 * Animates one collected coin or fuel icon in two phases. First it drifts outward in a random
 * direction while slowing down. Once the timer passes 0.69 seconds, or at once when single is set,
 * it speeds up straight toward the finish point. Within 20 units of the target it deactivates
 * itself and passes itself to the callback.
 */
using System;
using UnityEngine;

public class HiddenAnimationCoinFuelItem : MonoBehaviour
{
	private float angle;
	private float speed;
	private Vector3 _finishPoint;
	private Vector3 _StartPoint;
	private int part; // 0 - first appear, 1 - come to bonus.
	private float px; 
	private float py;
	private const float k = 100.0f;
	private Action<HiddenAnimationCoinFuelItem> deathCallback;
	private bool single;

	public void Init(Vector3 startPoint, Vector3 finishPoint, Action<HiddenAnimationCoinFuelItem> callback, bool _single, int size, bool hidden = false)
	{
		transform.position = startPoint;
		single = _single;
		deathCallback = callback;
		timeCounter = 0.0f;

		_finishPoint = finishPoint;
		part = 0;
		// The angle lies in [-π, π). With size 0, the speed lies between 100 and 200 units per
		// second, and larger sizes raise both bounds. A hidden item starts at speed 1.
		angle = -Mathf.PI + UnityEngine.Random.Range(0, Mathf.PI * 2.0f);
		if (!hidden)
			speed = UnityEngine.Random.Range((1.0f + size / 1.6f) * k, (2.0f + size / 1.6f) * k);
		else
			speed = 1;
		px = Mathf.Cos(angle);
		py = Mathf.Sin(angle);
	}

	private float timeCounter;
	private float totalTime = 2.5f;
	
	// Update is called once per frame
	void Update ()
	{
		timeCounter += Time.deltaTime;
		if ((part == 0 && timeCounter > 0.65f + 0.03f + 0.01f) || single)
			part = 1;
		if (part == 0)
			FirstPart();
		else if (part == 1)
			SecondPart();
	}

	public void FirstPart()
	{
		// Each frame, 20 is subtracted, then the result is divided by 1.3 and floored at 10; for
		// example, 150 becomes 130, then 100.
		speed -= 0.2f * k;
		speed = Mathf.Clamp(speed / 1.3f, 0.1f * k, speed);

		//шагаем дальше
		transform.Translate(new Vector3(speed * px * Time.deltaTime, speed * py * Time.deltaTime));
	}

	private void SecondPart()
	{
		// Speed grows by 20 per frame, and the heading is recomputed each frame, so the item homes
		// in even if the target point is reached late.
		speed += 0.2f * k;

		var vector = _finishPoint - transform.position;
		var angle = Mathf.Atan2(vector.y, vector.x);

		var px = Mathf.Cos(angle);
		var py = Mathf.Sin(angle);


		transform.Translate(new Vector3(px * speed * Time.deltaTime, py * speed * Time.deltaTime));

		var range = vector.magnitude;
		// The 20-unit threshold stops the approach before the item can overshoot and circle the
		// target.
		if (range < 20.0f)
		{
			gameObject.SetActive(false);
			deathCallback(this);
		}
	}
}
