/*
 * Level marker that calls one of its own methods, named by methodName, through
 * MonoBehaviour.Invoke. CarSpawn runs on enable, and OnWeather and OffWeather are driven from
 * Update by visibility. Other names run when a car or player enters the trigger, and the marker
 * then deactivates. The called methods forward to the RaceLogic and WeatherSystem singletons, the
 * tutorial events, and the static house state and callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameTrigger : MonoBehaviour
{
    public string[] parameters;
    public string methodName = string.Empty;

	[SerializeField]
	public static bool ShowTriggers = true;

    public static bool isInHouse = false;

    /// <summary>
    /// These start as empty lambdas, so InHouse and OffHouse can call them without a null check.
    /// </summary>
    public static Action inHouse = () => { };
    public static Action offHouse = () => { };

	private SpriteRenderer renderer;

	private bool a, b;

	private Vector3 ver;

	public void OnEnable()
	{
		renderer = GetComponent<SpriteRenderer>();

		if (renderer)
			renderer.enabled = ShowTriggers;
		else
		{
			// A missing SpriteRenderer is added so that Update's isVisible checks always have a
			// renderer to read.
			gameObject.AddComponent<SpriteRenderer>();
			renderer = GetComponent<SpriteRenderer>();
		}
		if (methodName == "CarSpawn")
		{
			Invoke(methodName, 0f);
		}
	}

	void Update()
	{
		// The flag latches, so WeatherSystem is called once each time the renderer comes into
		// view, and again only after it has been out of view.
		if (!a && renderer.isVisible && methodName == "OffWeather") {
			WeatherSystem.instance.OffWeather (transform.position);
			a = true;
		} else if (!renderer.isVisible && methodName == "OffWeather") {
			a = false;
		}

		if(!b && renderer.isVisible && methodName == "OnWeather")
		{
			WeatherSystem.instance.OnWeather(transform.position);
			b = true;
		}
		else if(!renderer.isVisible && methodName == "OnWeather")
		{
			b = false;
		}

	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag.Equals("CarMain") || other.tag.Equals("Player"))
		{
			// Deactivating right after the call makes each trigger fire once per enable. CarSpawn
			// is excluded because OnEnable already runs it.
			if (!string.IsNullOrEmpty(methodName) && methodName != "CarSpawn")
			{
				Invoke(methodName, 0f);
				gameObject.SetActive(false);
			}
		}
	}

    private Transform car;

	private void CarSpawn()
    {

		if (!RaceLogic.instance.carDead) {
			tag = "CarIn";
			car = RaceLogic.instance.car.transform;
			car.position = transform.position + new Vector3 (0, 10);
			car.eulerAngles = Vector2.zero;
			// The coroutine is started on the car's controller, so it belongs to the car rather
			// than to this trigger.
			car.GetComponent<CarController> ().StartCoroutine (FixPhysics ());
		} else {
			tag = "Untagged";
		}

		OnRevive ();
	}

	IEnumerator FixPhysics()
	{
		car.GetComponent<Rigidbody2D> ().isKinematic = true;
		car.position = transform.position + new Vector3 (0, 10);
		// For six frames the body stays kinematic and is pinned in place, so the car settles at
		// the spawn point before physics resumes.
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		car.position = transform.position + new Vector3 (0, 10);
		car.GetComponent<Rigidbody2D> ().isKinematic = false;
	}

    public void OffRevive()
    {
        RaceLogic.instance.canRevive = false;
        RaceLogic.instance.canSpawnBoosters = false;
        RaceLogic.instance.CheckRevive();
    }

    public void OnRevive()
    {
            RaceLogic.instance.canRevive = true;
            RaceLogic.instance.CheckRevive();
    }

    /// <summary>
    /// This body is empty because Update handles weather for this name, so a contact only
    /// deactivates the trigger.
    /// </summary>
    public void OnWeather()
    {
    }

    public void OffWeather()
    {
    }

    public void InHouse()
    {
        // The callbacks run before the flag changes, so subscribers still read the old isInHouse
        // value.
        inHouse();
        isInHouse = true;
    }

    public void OffHouse()
    {
        offHouse();
        isInHouse = false;
    }

    public void EnableWeatherEffect()
    {
        if (parameters == null || parameters.Length == 0)
        {
            throw new Exception("EnableWeatherEffect parameters error");
        }

        // parameters[0] must match an enum name exactly. If nothing matches, nothing happens, and
        // a null or empty array throws.
        var values = Enum.GetValues(typeof(WeatherType));

        for (int i = 0; i < values.Length; i++)
        {
            var current = (WeatherType)values.GetValue(i);

            if (current.ToString().Equals(parameters[0]))
            {
                WeatherSystem.instance.EnableEffect(current);
                break;
            }
        }
    }

    /// <summary>
    /// Private, so it is reached only by name through Invoke.
    /// </summary>
    private void JumpTutorial()
    {
        TutorialRace.OnJumpTrigger.Invoke();
    }

    private void ShootTutorial()
    {
        TutorialRace.OnShootTrigger.Invoke();
    }
}
