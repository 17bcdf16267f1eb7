/*
 * Shows one group of GameObjects picked by two indices: activeUpgrade selects an ItemSet and
 * currentState selects a state within it. ChangeUpgrade hides every object in every set and state,
 * then shows the group for the new set at the current state. ChangeState hides only the current
 * group before showing the new state's group. Init copies the saved armor level into activeUpgrade
 * once, only while it is still -1.
 */
using UnityEngine;

public class CarArmorUpgrade : MonoBehaviour {
	public string upgradeName;
	public int activeUpgrade = -1;
	public int currentState;
	public ItemSet[] itemSets;

	private bool _isInited;

	[System.Serializable]
	public class ItemState {
		public string name;
		public GameObject[] gameObjects;

		public ItemState(int index) {
			name = index.ToString ();
		}
	}

	[System.Serializable]
	public class ItemSet {
		/// <summary>
		/// By default each set has three states named "0", "1" and "2".
		/// </summary>
		public ItemState[] states = new ItemState[] {new ItemState(0), new ItemState(1), new ItemState(2)};
	}

	public void Init() {
		if (_isInited) {
			return;
		}
		_isInited = true;
		if (activeUpgrade == -1)
			activeUpgrade = Progress.Car.armorActLev;
	}
	/// <summary>
	/// The type argument is ignored; level is used directly as the set index.
	/// </summary>
	public void SetUpgrade(string type, int level) {
		ChangeUpgrade (level);
	}

	public void ChangeUpgrade(int index) {
		// A currentState of -1 makes the call do nothing, leaving activeUpgrade unchanged.
		if (currentState == -1) {
			return;
		}
		activeUpgrade = index;

		for (int setIndex = 0; setIndex < itemSets.Length; setIndex++) {
			for (int stateIndex = 0; stateIndex < itemSets[setIndex].states.Length; stateIndex++) {
				for (int objectIndex = 0; objectIndex < itemSets[setIndex].states[stateIndex].gameObjects.Length; objectIndex++) {
					itemSets [setIndex].states [stateIndex].gameObjects [objectIndex].SetActive (false);
				}
			}
		}

		// index must be a valid itemSets index, and currentState must be valid within that set's
		// states.
		for (int objectIndex = 0; objectIndex < itemSets [activeUpgrade].states [currentState]
			       .gameObjects.Length; objectIndex++) {
			itemSets [activeUpgrade].states [currentState].gameObjects [objectIndex].SetActive (true);
		}
	}

	public void ChangeState(int state) {
		// Only the old group of the active set is hidden, so other groups must already be hidden,
		// as ChangeUpgrade leaves them.
		for (int objectIndex = 0; objectIndex < itemSets[activeUpgrade].states[currentState].gameObjects.Length; objectIndex++) {
			itemSets [activeUpgrade].states [currentState].gameObjects [objectIndex].SetActive(false);
		}

		currentState = state;
		for (int objectIndex = 0; objectIndex < itemSets[activeUpgrade].states[currentState].gameObjects.Length; objectIndex++) {
			itemSets [activeUpgrade].states [currentState].gameObjects [objectIndex].SetActive (true);
		}
	}
}
