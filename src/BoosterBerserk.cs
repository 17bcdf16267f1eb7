/*
 * Runs the same fade-in, hold and fade-out cycle as BerserkerEffect over its own sprite list. Like
 * it, it deactivates Object-layer objects that enter its trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoosterBerserk : MonoBehaviour
{
	public int MaxAlpha = 160;
	public List<SpriteRenderer> EffectSprites = new List<SpriteRenderer>();
	private Color c_buf = Color.clear;
	
	public void Effect (float time)
	{
		StartCoroutine (EffectEnum (time));
	}
	
	/// <summary>
	/// Each Effect call starts its own coroutine, so overlapping calls interleave their color
	/// writes on the same sprites.
	/// </summary>
	public IEnumerator EffectEnum (float time)
	{
		float i = 0;
		time--;
		Color c = new Color (1, 1, 1, 0);
		if (c_buf == Color.clear)
		{
			c_buf = EffectSprites [0].color;
		}
		i = 0;
		while (i < 1)
		{
			// Color32.Lerp clamps its factor to 1, so an overshoot on the last frame still lands
			// exactly on the stored color.
			i += Time.deltaTime * 2f;
			for (int j = 0; j < EffectSprites.Count; j++)
			{
				EffectSprites[j].color = Color32.Lerp (c, c_buf, i);
			}
			yield return null;
		}
		yield return new WaitForSeconds (time);
		i = 0;
		while (i < 1)
		{
			i += Time.deltaTime * 2.1f;
			for (int j = 0; j < EffectSprites.Count; j++)
			{
				EffectSprites[j].color = Color32.Lerp (c_buf, c, i);
			}
			yield return null;
		}
	}
	
	public void OnTriggerEnter2D (Collider2D coll) {
		if(coll.gameObject.layer == LayerMask.NameToLayer("Object"))
		{
			coll.gameObject.SetActive(false);
		}
	}
}
