using UnityEngine;

/// <summary>
/// Empty component with no per-frame behaviour; attaching it changes nothing.
/// </summary>
public class GuiBoostersBars : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
