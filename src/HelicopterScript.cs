/*
 * Carries the race car to a revive point. On enable it first places itself above the ground ahead,
 * then holds the car at CarStorage until DropCar releases and revives it.
 */
using UnityEngine;
using Rnd = UnityEngine.Random;

public class HelicopterScript : MonoBehaviour
{
	private Animation Anim 
	{
		get 
		{
			if (anim == null)
				anim = gameObject.GetComponent<Animation> ();
			return anim;
		}
	}

    public Transform CarStorage;

	private CarController car;

	private Animation anim;

	void OnEnable ()
	{
		CheckPosition ();
		car = RaceLogic.instance.car;
		car.transform.position = CarStorage.position;
		car.transform.eulerAngles = Vector3.zero;
		// Parenting the car to CarStorage makes it move with the helicopter.
		car.transform.parent = CarStorage;
		Audio.PlayAction (Audio.Action.OnStartRevive);
	}

	private float _distanceToCheck = 50f;

	public void CheckPosition()
	{
		var y = 0f;

		// Casts up first, then down from 20 units higher, and y stays 0 if both miss. For example,
		// ground at -3 puts the helicopter at 12.
		var h = Physics2D.Raycast(
			new Vector2(transform.position.x + _distanceToCheck, transform.position.y), 
			Vector2.up, 
			100, 
			1 << LayerMask.NameToLayer("Ground")
        );

		if (h.collider != null)
		{
			y = h.point.y; 
		}
		else
		{
			h = Physics2D.Raycast(
				new Vector2(transform.position.x + _distanceToCheck, transform.position.y + 20), 
				-Vector2.up, 
				100, 
				1 << LayerMask.NameToLayer("Ground")
            );

			if (h.collider != null)
			{
				y = h.point.y;
			}
		}

		transform.position = new Vector2(transform.position.x, y + 15);
	}

	public void DropCar()
	{
		car.transform.parent = null;
		Pool.Animate (Pool.Name (Pool.Objects.inCarTrigger), car.transform.position, null);
		car.Revive ();
		car.EnableSuspension (true);
	}

	public void Disable()
	{
		gameObject.SetActive (false);
	}
}
