/*
 * A pickup that reports its type and amount to RaceLogic when a collider tagged CarMain or Player
 * enters its trigger, then hides itself and raises OnPickupEvent.
 */
using System;
using UnityEngine;

public class CollectibleItem : MonoBehaviour
{
	public enum Type
	{
		Default = 0,
		Coins = 1,
		EnemyCoins = 2,
		RefreshHealth = 3,
		Berserker = 4,
		Candy = 5,
		Flaffy = 6,
		TripleRocket = 7,
		EnergyField = 8,
		Turbo = 9,
		Revive = 10
	};

	public delegate void OnPickupDelegate();

	public Type objectType;
	public int amount;
	public event OnPickupDelegate OnPickupEvent;
	
	void OnEnable()
	{
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("CarMain") || other.CompareTag("Player"))
		{
			Activate();
		}
	}

	void Activate()
	{
		// Candy copies the colour from a child CandySwitcher before Collect runs; without a
		// switcher only an error is logged, and collection still happens.
		if (objectType == Type.Candy)
		{
			var candySwitcher = GetComponentInChildren<CandySwitcher>();
			if (candySwitcher == null)
			{
				Debug.LogError("Candy has no type");
			}
			else
			{
				RaceLogic.lastCandyColor = candySwitcher.currentType;
			}
		}

		RaceLogic.Collect(objectType, amount);
		// Subscribers are notified only after the object is hidden.
		gameObject.SetActive(false);

		if (OnPickupEvent != null)
		{
			OnPickupEvent();
		}
	}
}
