using UnityEngine;

/// <summary>
/// Empty component; it carries no behaviour.
/// </summary>
public class GetFuelContainer : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
