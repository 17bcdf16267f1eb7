using UnityEngine;

/// <summary>
/// Both methods are empty.
/// </summary>
public class WarPlane : MonoBehaviour
{
    void OnEnable()
    {

    }

	// Update is called once per frame
	void Update () {
	
	}
}
