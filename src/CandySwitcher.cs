/*
 * Each time the object is enabled, picks one candy type at random and shows only the candy objects
 * of that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CandySwitcher : MonoBehaviour
{
	[Serializable]
	public class CandyType
	{
		public string type;
		public GameObject candy;
	}

	public List<CandyType> types = new List<CandyType>();
	[HideInInspector]
	public string currentType;

	void OnEnable()
	{
		// Integer Random.Range excludes the upper bound, giving 0 to Count-1; the list needs at
		// least one entry.
		var index = UnityEngine.Random.Range(0, types.Count);
		currentType = types[index].type;

		foreach (var type in types)
		{
			type.candy.SetActive(type.type == currentType);
		}
	}
}
