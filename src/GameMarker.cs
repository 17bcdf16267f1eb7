using System;
using UnityEngine;

/// <summary>
/// Trigger marker whose type selects a method by name; only InHouse and OffHouse have a method
/// here, and both set the shared static isInHouse flag.
/// </summary>
public class GameMarker : MonoBehaviour
{
	public enum MarkerType
	{
		InHouse,
		OffHouse,
		JumpTutorial,
		ShootTutorial
	}

	public MarkerType markerType;
	public static bool isInHouse;
	
	
	public void OnTriggerEnter2D(Collider2D collider)
	{
		// Enum name plus "Action" gives, for example, "InHouseAction", invoked with zero delay.
		Invoke(markerType + "Action", 0);
	}
	
	void InHouseAction()
	{
		isInHouse = true;
	}
	
	void OffHouseAction()
	{
		isInHouse = false;
	}
}
