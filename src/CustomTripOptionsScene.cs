/*
 * Builds a list of labeled UI toggles at startup, one per flag, and copies the flags into
 * Entrance's static settings before loading the Trip scene. Start clones a template toggle for
 * each flag. Each toggle's value-change listener writes its own field, so _onTrip sends whatever
 * values are current at the moment it runs. Every flag starts true and changes only when its
 * toggle raises a value-change event.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class CustomTripOptionsScene : MonoBehaviour
{
	[SerializeField]
	GameObject toggleOrigin;

	bool useGround = true;
	bool useDecor = true;
	bool useCollectible = true;
	bool useObjects = true;
	bool useTriggers = true;
	bool useEnemies = true;
	bool usePrefabs = true;
	bool useCar = true;
	bool useGUI = true;
	bool useParallax = true;
	bool useShadows = true;
	bool useScraps = true;
	bool usePool = true;
	bool useRocketsPool = true;

	public void _onTrip()
	{
		Entrance.useSettings = true;
		Entrance.useGround = useGround;
		Entrance.useDecor = useDecor;
		Entrance.useCollectible = useCollectible;
		Entrance.useObjects = useObjects;
		Entrance.useTriggers = useTriggers;
		Entrance.useEnemies = useEnemies;
		Entrance.usePrefabs = usePrefabs;
		Entrance.useCar = useCar;
		Entrance.useGUI = useGUI;
		Entrance.useParallax = useParallax;
		Entrance.useShadows = useShadows;
		Entrance.useScraps = useScraps;
		Entrance.usePool = usePool;
		Entrance.useRocketsPool = useRocketsPool;

		// Loads only after every Entrance flag is assigned, so the scene can read them.
		Game.LoadLevel(Game.Scene.Trip);
	}

	public void _onBack()
	{
		// Only logs; it navigates nowhere.
		Debug.Log("Back");
	}

	void Start()
	{
		SpawnToggle("useGround", (b) => useGround = b);
		SpawnToggle("useDecor", (b) => useDecor = b);
		SpawnToggle("useCollectible", (b) => useCollectible = b);
		SpawnToggle("useObjects", (b) => useObjects = b);
		SpawnToggle("useTriggers", (b) => useTriggers = b);
		SpawnToggle("useEnemies", (b) => useEnemies = b);
		SpawnToggle("usePrefabs", (b) => usePrefabs = b);
		SpawnToggle("useCar", (b) => useCar = b);
		SpawnToggle("useGUI", (b) => useGUI = b);
		SpawnToggle("useParallax", (b) => useParallax = b);
		SpawnToggle("useShadows", (b) => useShadows = b);
		SpawnToggle("useScraps", (b) => useScraps = b);
		SpawnToggle("usePool", (b) => usePool = b);
		SpawnToggle("useRocketsPool", (b) => useRocketsPool = b);
	}

	/// <summary>
	/// Clones the template and activates the clone, so it shows even if the template is inactive.
	/// It labels the clone with the flag name and hooks the action to its value changes.
	/// </summary>
	void SpawnToggle(string name, UnityEngine.Events.UnityAction<bool> action)
	{
		var toggle = GameObject.Instantiate(toggleOrigin).GetComponent<Toggle>();
		toggle.gameObject.SetActive(true);
		toggle.GetComponentInChildren<Text>().text = name;
		// Instantiate puts the clone at the scene root, so it is moved under the template's parent
		// to sit among the other toggles.
		toggle.transform.SetParent(toggleOrigin.transform.parent);
		toggle.onValueChanged.AddListener(action);
	}
}
