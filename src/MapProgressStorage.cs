/*
 * Shows progress along a map made of roads, one road after another, by lighting each road's fill
 * pieces and moving a flag container along with them. A fraction is turned into a piece index by
 * multiplying it by the road's fill count and truncating. Callers pass road numbers starting at 1.
 * The coroutines light one piece per delay, set up the container at that piece and switch off the
 * one behind it. When they finish they raise ShowPlayerAvatar and leave the last lit index in
 * indexPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapProgressStorage : MonoBehaviour {

	[Serializable]
	public class Road {
		public GameObject[] fill;
		public MapFriendContainer[] containers;
	}

	public Road[] roads;

	/// <summary>
	/// Starts as an empty handler, so it can be invoked before any listener is attached.
	/// </summary>
	public static Action<float> ShowPlayerAvatar = delegate(float f) {};

	/// <summary>
	/// Index of the last piece lit by a coroutine, on whichever road it was running.
	/// </summary>
	public int indexPlayer;

	public void setFlag (Road road, float Percent, Lorvizo.Social.FBUser user = null, AtlasCreator.Atlas[] atlas = null) {
		try {
			// With 10 fill pieces, Percent 0.5 gives index 5; an index outside containers throws,
			// and the catch below only logs it.
			int containerIndex = (int)(Percent * road.fill.Length);
			if (user != null) {
				road.containers[containerIndex].Setup (true, true, user, atlas, true);
				ShowPlayerAvatar (Percent);
			} else {
				road.containers [containerIndex].Setup (true, false, null, null);
			}
		} catch (Exception ex) {
			Debug.Log (ex.Message + "\n\n" + ex.StackTrace);
		}
	}

	public void SetRoadProgress (int fromroad, int toroad, float fromPercent, float toPercent, float delay, Lorvizo.Social.FBUser user = null, AtlasCreator.Atlas[] atlas = null) {
		try {
			// Road numbers start at 1, so road 1 is roads[0].
			if (fromroad == toroad) {
				StartCoroutine (SetRoadProgressCoroutine (roads [fromroad - 1], fromPercent, toPercent, delay, user, atlas));
			} else {
				StartCoroutine (SetRoadProgressCoroutine (fromroad, toroad, fromPercent, toPercent, delay, user, atlas));
			}
		} catch (Exception) {

		}
	}

	public void SetRoadProgress (Road road, float fromPercent, float toPercent, float delay, Lorvizo.Social.FBUser user = null, AtlasCreator.Atlas[] atlas = null) {
		StartCoroutine (SetRoadProgressCoroutine (road, fromPercent, toPercent, delay, user, atlas));
	}

	IEnumerator SetRoadProgressCoroutine (int fromroad, int toroad, float fromPercent, float toPercent, float delay, Lorvizo.Social.FBUser user = null, AtlasCreator.Atlas[] atlas = null) {
		// A target of road 4 is treated as road 3 at 0.99.
		if (toroad == 4) {
			toroad = 3;
			toPercent = 0.99f;
		}

		int tmproad = fromroad;
		while (tmproad <= toroad) {
			int fromprogress = 0;
			int toprogress = 0;

			// On the target road the flags are hidden and lighting restarts at piece 0; here
			// toprogress is the moving index and fromprogress the end. With 8 pieces and toPercent
			// 0.5, pieces 0 to 3 are lit.
			if (tmproad == toroad) {
				HideFlag ();
				toprogress = 0;
				fromprogress = (int)(toPercent * roads [toroad - 1].fill.Length);
			} else {
				// On roads before the last, this starts the lit run at fromPercent of the first
				// road and ends at the current road's fill length; roads past the first start at 0.
				toprogress = (tmproad == fromroad) ? (int)(fromPercent * roads [fromroad - 1].fill.Length) : 0;
				fromprogress = roads [tmproad - 1].fill.Length;
			}

			Road tmpRoad = roads [tmproad - 1];

			// Only the last step sets up its container with the final argument true; each step
			// turns off the container before it.
			while (toprogress < fromprogress) {

				tmpRoad.fill [toprogress].SetActive (true);
				if (user != null) {
					if(toprogress+1 == fromprogress)
						tmpRoad.containers [toprogress].Setup (true, true, user, atlas, true);
					else
						tmpRoad.containers [toprogress].Setup (true, true, user, atlas, false);

					if (toprogress - 1 >= 0)
						tmpRoad.containers [toprogress - 1].Off ();
				} else {
					tmpRoad.containers [toprogress].Setup (true, false, null, null);
					if (toprogress - 1 >= 0)
						tmpRoad.containers [toprogress - 1].Off ();
				}
				indexPlayer = toprogress;
				++toprogress;
				yield return new WaitForSeconds (delay);
			}
			// Raised once per road, each time with the overall target toPercent.
			ShowPlayerAvatar (toPercent);
			tmproad++;
		}
	}

	IEnumerator SetRoadProgressCoroutine (Road road, float fromPercent, float toPercent, float delay, Lorvizo.Social.FBUser user = null, AtlasCreator.Atlas[] atlas = null) {
		// With 8 pieces, fromPercent 0.25 and toPercent 0.75, pieces 0 and 1 light at once and
		// pieces 2 to 5 are animated.
		int fromprogress = (int)(fromPercent * road.fill.Length);
		int toprogress = (int)(toPercent * road.fill.Length);

		for (int i = 0; i < fromprogress; ++i)
			road.fill [i].SetActive (true);

		while (fromprogress < toprogress) {
			
			road.fill [fromprogress].SetActive (true);
			if (user != null) {
				if(fromprogress+1 == toprogress)
					road.containers [fromprogress].Setup (true, true, user, atlas, true);
				else
					road.containers [fromprogress].Setup (true, true, user, atlas, false);

				if (fromprogress - 1 >= 0)
					road.containers [fromprogress - 1].Off ();
			} else {
				road.containers [fromprogress].Setup (true, false, null, null);
				if (fromprogress - 1 >= 0)
					road.containers [fromprogress - 1].Off ();
			}
			indexPlayer = fromprogress;
			++fromprogress;
			yield return new WaitForSeconds (delay);
		}

		ShowPlayerAvatar (toPercent);
		yield return 0;
	}

	public int GetRoadProgressPoints (Road road, float percent) {
		int toprogress = (int)(percent * road.fill.Length);
		// Keeps the result a valid fill index: percent 1.0 with 10 pieces gives 9, and a negative
		// percent gives 0.
		toprogress = Mathf.Clamp (toprogress, 0, road.fill.Length - 1);
		return toprogress;
	}

	/// <summary>
	/// Hides both containers and fill on every road, whereas HideFlag hides only the containers.
	/// </summary>
	public void HideAvatar () {
		for (int current250 = 0; current250 < roads.Length; current250++) {
			for (int i = 0; i < roads [current250].containers.Length; ++i)
				roads [current250].containers [i].gameObject.SetActive (false);
			for (int j = 0; j < roads [current250].fill.Length; ++j)
				roads [current250].fill [j].SetActive (false);
		}
	}

	public void HideFlag () {
		for (int current250 = 0; current250 < roads.Length; current250++) {
			for (int i = 0; i < roads [current250].containers.Length; ++i)
				roads [current250].containers [i].gameObject.SetActive (false);		
		}
	}

	/// <summary>
	/// Lights the pieces at once, with no containers and no delay.
	/// </summary>
	public void SetRoadProgress (Road road, float percent) {
		int toprogress = (int)(percent * road.fill.Length);
		for (int i = 0; i < toprogress; ++i)
			road.fill [i].SetActive (true);
	}

	public MapFriendContainer GetContainerInThatPoint (Road road, float progress) {
		int index = (int)(progress * (float)road.fill.Length);
		// Only the upper end is clamped, to the last container.
		if (index >= road.containers.Length)
			index = road.containers.Length - 1;
		return road.containers [index];
	}
}
