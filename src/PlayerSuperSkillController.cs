using UnityEngine;

/// <summary>
/// Both callbacks are empty, so this component adds no behaviour.
/// </summary>
public class PlayerSuperSkillController : MonoBehaviour {

	void OnEnable()
	{

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
