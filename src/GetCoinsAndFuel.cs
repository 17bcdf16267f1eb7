using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component; it carries no behaviour.
/// </summary>
public class GetCoinsAndFuel : MonoBehaviour
{
		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {
	
		}

}
