/*
 * Drives a sliced fill sprite's color and horizontal scale, and each frame keeps the bar at a
 * fixed offset from a followed transform.
 */
using UnityEngine;

public class Bar : MonoBehaviour
{
	public tk2dSlicedSprite Fill;
	public Color _color;
	public Color _Color
	{
		get { return _color; }
		set 
		{
			Fill.color = value;
			_color = value; 
		}
	}

	
	public float value = 1f;
	public float Value
	{
		get { return value; }
		set
		{
			this.value = value;
			Fill.scale = new Vector2(value, 1);
		}
	}
	
	public Transform MovePoint;
	public Vector3 Distance;
	
	public void Update()
	{
		if (MovePoint == null)
			return;
		transform.position = MovePoint.transform.position + Distance;
		
		// The position is copied before this check, so the bar hides itself on the frame its
		// target goes inactive.
		if (!MovePoint.gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
