/*
 * Destructible obstacle with health. Contact with the car or player, health reaching zero through
 * AddDamage, or a race revive all lead to ObjectDestroy. That method updates achievement counters
 * and statistics, spawns scraps, particles and sound, pushes nearby bodies unless the car is in
 * turbo, and deactivates the object. Contacts also wound the toucher unless turbo is on.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ObjectActor : MonoBehaviour
{
	public bool DestroyObj;
	public bool Active;

	public float Health;
	public int Damage;
	[HideInInspector]
	public List<string> scraps = new List<string>();

    public Pool.Particles _Particles = Pool.Particles.smokePuff;

	public float ExplosionForce, ExplosionRadius;
	public float shadowSize = 0.5f;

	public Audio.Action onDestroySound;
    public bool immortal;

    private Collider2D[] hitColliders = new Collider2D[20];

	/// <summary>
	/// DestroyObj and Active are one-shot requests that are carried out on the next frame and then
	/// cleared.
	/// </summary>
	void Update ()
	{
		if(DestroyObj)
		{
			ObjectDestroy ();
			DestroyObj = false;
		}
		if(Active)
		{
			gameObject.SetActive (true);
			Active = false;
		}
	}

	void OnEnable()
	{
		// Every active obstacle is destroyed on revive. ObjectDestroy deactivates it, and
		// OnDisable then removes the handler.
		RaceLogic.instance.reviveEvent += ObjectDestroy;
	}

	void OnDisable()
	{
		if (RaceLogic.instance != null)
			RaceLogic.instance.reviveEvent -= ObjectDestroy;
	}

	void Awake()
	{
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
        if (immortal)
        {
            return;
        }

		if (coll.gameObject.CompareTag("CarMain") || coll.gameObject.CompareTag("Player"))
		{
			ObjectDestroy ();

            if (onDestroySound == Audio.Action.OnBombExplosion)
            {
                InGameAchievementsManager.Instance.gotBomb = true;
            }

			// Damage is sent to Wound as a negative value, and in turbo the car takes no wound.
			if(!RaceLogic.instance.car.IsTurbo)
				coll.gameObject.SendMessageUpwards ("Wound", -Damage,SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
        if (immortal)
        {
            return;
        }

        if (coll.gameObject.CompareTag("CarMain") || coll.gameObject.CompareTag("Player"))
        {
            ObjectDestroy();
			if (onDestroySound == Audio.Action.OnBombExplosion)
			{
				InGameAchievementsManager.Instance.gotBomb = true;
			}
            // Same as the collision path, except that colliders on layer 9 are never wounded.
            if (coll.gameObject.layer != 9 &&!RaceLogic.instance.car.IsTurbo)
                coll.gameObject.SendMessageUpwards ("Wound", -Damage,SendMessageOptions.DontRequireReceiver);
        }
	}

    public void AddDamage(DamageInfo value)
    {
        if (immortal)
        {
            return;
        }

		// For example, with Health 30 and dmg 12, health goes to 18, then 6, then -6, so the third
		// hit destroys the object.
		Health -= value.dmg;
		if(Health <= 0)
		{
			ObjectDestroy ();
		}
	}

	void ObjectDestroy()
	{
		// Only the first of the three achievement slots whose name matches Achievs[9] is counted.
		if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[9].Name)
		{
			Progress.achievements.CounterAch1 += 1;
		}
		else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[9].Name)
		{
			Progress.achievements.CounterAch2 += 1;
		}
		else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[9].Name)
		{
			Progress.achievements.CounterAch3 += 1;
		}

		Progress.achievements.Crusher.IncreaseCounter (1);

		// Achievs. Apply destroyer achiev conditions.
		++Progress.statistics.obstaclesDestroyed;
		// The check uses the new total, after the increment.
		GameCenterWrapper.CheckDestroyer(Progress.statistics.obstaclesDestroyed);
        
        PoolScrapsDynamic.SpawnScrapsWithForce(transform.position, scraps.ToArray());
        Pool.Animate(_Particles, transform.position);
        Audio.PlayAction(onDestroySound);

		if (!RaceLogic.instance.car.IsTurbo) 
		{
			AddForce ();
		}
        gameObject.SetActive(false);
    }

	public void AddForce()
	{
		var count = Physics2D.OverlapCircleNonAlloc (transform.position, ExplosionRadius, hitColliders);

		for(int i = 0; i< hitColliders.Length && i < count; i++)
		{
			if (hitColliders [i].attachedRigidbody != null)
				if (hitColliders [i].attachedRigidbody.CompareTag ("Object") || hitColliders[i].attachedRigidbody.CompareTag("CarMain")) 
				{
					// The impulse is scaled by mass, so every body gets the same velocity change,
					// pointing away from this object. A body at the exact centre gets a zero
					// direction.
					hitColliders [i].attachedRigidbody.AddForce (((hitColliders[i].transform.position - transform.position).normalized) * ExplosionForce * hitColliders [i].attachedRigidbody.mass, ForceMode2D.Impulse);
				}
		}
	}
}
