/*
 * Fades a set of sprites in, holds them, then fades them out over a given time, and hides any
 * object on the Object layer that enters this object's 2D trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoosterTurbo : MonoBehaviour
{
	//////////////////////////////////////////////////////////////
	//Public
	//////////////////////////////////////////////////////////////
	
	public int MaxAlpha = 160;
	public List<SpriteRenderer> EffectSprites = new List<SpriteRenderer>();


	// BUF
	private Color c_buf = Color.clear;



	//////////////////////////////////////////////////////////////
	//Public
	//////////////////////////////////////////////////////////////
	
	public void Effect(float time)
	{
		StartCoroutine(EffectEnum(time));
	}
	
	
	public IEnumerator EffectEnum(float time)
	{
		// ACTIVATE
		float t = 0;
		// One second is taken off the hold to cover the fades of about 0.5 and 0.48 seconds. With
		// time 5 the sprites hold for 4 seconds and the whole effect lasts about 5.
		time--;

		var targetColor = new Color(1, 1, 1, 0f);
		// The first sprite's colour is cached once as the visible target colour, so the list needs
		// at least one sprite.
		if (c_buf == Color.clear)
		{
			c_buf = EffectSprites[0].color;
		}

		t = 0;
		while (t < 1)
		{
			t += Time.deltaTime * 2;

			for (int i = 0; i < EffectSprites.Count; i++)
			{
				// Color32.Lerp clamps t, so the last step, where t passes 1, lands exactly on the
				// cached colour.
				EffectSprites [i].color = Color32.Lerp (targetColor, c_buf, t);
			}

			yield return null;
		}

		 
		yield return new WaitForSeconds (time);
		
		// END
		t = 0;
		while (t < 1)
		{
			t += Time.deltaTime * 2.1f;

			for (int i = 0; i < EffectSprites.Count; i++)
			{
				EffectSprites [i].color = Color32.Lerp (c_buf, targetColor, t);
			}

			yield return null;
		}
	}

	public void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.layer == LayerMask.NameToLayer("Object"))
		{
			coll.gameObject.SetActive(false);
		}
	}
	
}
