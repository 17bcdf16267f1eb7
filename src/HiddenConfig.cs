/*
 * Holds inspector-set data for the hidden-item mode: a list of item types with their task chance
 * and their currency, fuel and booster rewards, plus three time-purchase settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class HiddenConfig : MonoBehaviour {

		[System.Serializable]
		public class HiddenItemType
		{
			public enum BoosterType
			{
				MAGNET,
				TURBO,
				TRIPLE_ROCKETS,
				Revive
			}
			public string typeName;
			public string description;
			public float chanceOfBecomingTask;
			public bool givesMoney;
			public bool givesFuel;
			public float currency;
			public float fuel;
			public bool givesBooster;
			public BoosterType boosterType;
		}

		public List<HiddenItemType> itemTypes;
		public float buyTimeCount;
		public float minusTimeCount;
		public int buyTimePrice;

		void OnEnable ()
		{
		}

		void Update()
		{

		}
}
