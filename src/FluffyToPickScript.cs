/*
 * On enable, throws the attached body with an impulse of vectorToThrow times power. It then
 * reports to the player once when a Player collides with it, and once when it first touches the
 * Ground, Scraps or Object layer.
 */
using System;
using UnityEngine;

public class FluffyToPickScript : MonoBehaviour
{
	public Rigidbody2D fluffy;
	public float power;
	public Vector2 vectorToThrow = new Vector2(-0.1f, 1);
	
	private bool _canBeActivated;
	private bool _isGrounded;
	
	void OnCollisionEnter2D(Collision2D coll) 
	{ 
		// After a pickup every later collision returns here, so a landing that follows a pickup is
		// never reported; OnEnable resets both flags.
		if (!_canBeActivated) 
		{ 
			return; 
		}
		
		if (coll.gameObject.CompareTag("Player"))
		{
			RaceLogic.instance.player.OnFluffyPickup(this);
			_canBeActivated = false;
		}

		if (_isGrounded)
		{
			return;
		}

		if (LayerMask.NameToLayer("Ground") == coll.gameObject.layer ||
				LayerMask.NameToLayer("Scraps") == coll.gameObject.layer ||
				LayerMask.NameToLayer("Object") == coll.gameObject.layer)
		{
			RaceLogic.instance.player.OnFluffyLanded();
			_isGrounded = true;
		}
	} 

	void OnEnable()
	{
		_canBeActivated = true;
		_isGrounded = false;
		fluffy.AddForce(vectorToThrow * power, ForceMode2D.Impulse);
	}
}
