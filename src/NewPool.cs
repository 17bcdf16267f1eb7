/*
 * Keeps named stacks of inactive prefab copies loaded from Resources, all parented under one scene
 * object. The instance getter finds or creates the pool and sets storageOnScene, which Add and Get
 * both use. It must therefore be read before either runs, and Init then fills the stacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewPool : MonoBehaviour {

	private static NewPool _instance;

	/// <summary>
	/// Finds a scene pool or creates one. Add and Get parent under storageOnScene, which the
	/// getter sets to the pool's GameObject.
	/// </summary>
	public static NewPool instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<NewPool>();
				if(_instance == null)
				{
					storageOnScene = new GameObject("NewPool");
					_instance = storageOnScene.AddComponent<NewPool>();
				}
				storageOnScene = _instance.gameObject;
			}
			return _instance;
		}
	}


	public static string AirStrikeRocketName = "AirStrikeRocket";
	public static string DroneBulletName = "DronesBullet";
	public static string Lighting = "Lighting";
	public static string StormCloud = "StormCloud";
	public static string Drone = "Drone";
	public static string WarPlane = "WarPlane";
	public static string Dcr_Randomiser = "Dcr_Randomiser";

	public static GameObject storageOnScene;

	/// <summary>
	/// Keyed by resource name. Add uses Dictionary.Add, so adding a name twice, or calling Init
	/// twice, throws.
	/// </summary>
	private Dictionary<string, Stack<GameObject>> pool = new Dictionary<string, Stack<GameObject>>();

	public void Init()
	{
		Add(DroneBulletName, 14);
		Add(AirStrikeRocketName, 5);
		Add(Lighting, 5);
		Add(StormCloud, 2);
		Add(WarPlane, 2);
		Add(Drone, 4);
		Add(Dcr_Randomiser, 3);
	}

	public void Add(string name, int count)
	{
		Stack<GameObject> stack = new Stack<GameObject>();
		Object obj = Resources.Load(name);
		for(int i = 0; i < count; i++)
		{
			GameObject temp = Instantiate(obj) as GameObject;
			temp.SetActive(false);
			stack.Push(temp);
			temp.transform.SetParent(storageOnScene.transform, false);
		}
		pool.Add(name, stack);

	}

	public GameObject Get(string name)
	{
		if(string.IsNullOrEmpty(name) || !pool.ContainsKey(name)) return null;
		// Returns the first inactive copy but leaves it on the stack, so the same object comes
		// back until the caller activates it.
		foreach(var g in pool[name])
		{
			if(!g.activeSelf) return g;
		}
		// When every copy is active, a fresh one is made and parented, but it is not pushed onto
		// any stack.
		GameObject temp = Instantiate(Resources.Load(name)) as GameObject;
		temp.transform.SetParent(storageOnScene.transform, false);
		return temp;
	}


	void OnEnable()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
