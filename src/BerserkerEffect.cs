/*
 * On request, fades a sprite list from transparent white up to the first sprite's original color,
 * holds it, then fades it back out. It also deactivates any Object-layer object that enters its
 * trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BerserkerEffect : MonoBehaviour
{
	public List<SpriteRenderer> EffectSprites = new List<SpriteRenderer>();
	private Color c_buf = Color.clear;

	public void Effect (float time)
	{
		StartCoroutine (EffectEnum (time));
	}

	public IEnumerator EffectEnum (float time)
	{
		float i = 0;
		// One second is set aside for the fades, which last about 0.5 s in and 0.48 s out; time 5
		// gives roughly 0.5 + 4 + 0.48 seconds.
		time--;
		Color c = new Color (1, 1, 1, 0);
		// Color.clear marks "not yet captured", so the first sprite's color is read once and
		// reused as the target for every sprite; the list needs at least one entry.
		if (c_buf == Color.clear)
		{
			c_buf = EffectSprites [0].color;
		}
		i = 0;
		while (i < 1)
		{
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
