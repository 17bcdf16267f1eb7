/*
 * Animates a thought cloud above the character, with one cloud object per suit type. ChangeThought
 * either hides the cloud or starts a coroutine that waits for the hide animation, swaps the active
 * cloud, then plays the show animation. _isOpened records whether the cloud is shown. For "GIJoe",
 * the type is stored and the cloud is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class OfficeBobThoughts : MonoBehaviour
{
	private const string SHOW_ANIM = "cloud_show";
	private const string HIDE_ANIM = "cloud_hide";

	[Serializable]
	public class OfficeBobSuitThought
	{
		public string type;
		public GameObject cloud;
	}

	[SerializeField] private Animation _animation;

	private string currentThought = string.Empty;
	public List<OfficeBobSuitThought> types = new List<OfficeBobSuitThought>();

	private Coroutine _currentCoroutine;

	private bool _isOpened;

	void OnEnable()
	{
		// Starts closed, but _isOpened is not reset here.
		_animation.Play (HIDE_ANIM);
	}

	public void EnableThought(string type)
	{
		// Activates only the matching cloud; an unknown type hides them all.
		types.ForEach(delegate(OfficeBobSuitThought thought) { thought.cloud.SetActive(thought.type == type); });

		currentThought = type;
	}

	public void ChangeThought(string type, bool show = false)
	{
		// Stops a pending change first, so two swaps never overlap.
		if (_currentCoroutine != null)
		{
			StopCoroutine(_currentCoroutine);
		}

		if (show == false)
		{
			if(_isOpened)
			{
				_isOpened = false;
				_animation.Play(HIDE_ANIM);
			}
		}
		else
		{
			if(type == "GIJoe")
			{
				currentThought = type;
				_isOpened = false;

				_animation.Play(HIDE_ANIM);
			
				return;
			}

			_currentCoroutine = StartCoroutine(ChangeThoughtProcess(type));
		}
	}

	IEnumerator ChangeThoughtProcess(string type)
	{		
		if (currentThought != "GIJoe")
		{
			if (_isOpened)
			{
				_animation.Play(HIDE_ANIM);
				_isOpened = false;
			}
		}

		// Waits frame by frame for the hide animation before swapping.
		while (_animation.isPlaying)
		{
			yield return 0;
		}

		EnableThought(type);
		_animation.Play(SHOW_ANIM);		
		_isOpened = true;
	}
}
