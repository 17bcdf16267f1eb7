/*
 * Each frame scales the object by k times screen width over height.
 */
using UnityEngine;

public class AspectContentScale : MonoBehaviour
{
	[Range(0.01f, 2f)]
	public float k = 0.63f;

	private void Update()
	{
		float aspect = (float)Screen.height / Screen.width;
		base.transform.localScale = k * (Vector3.one / aspect);
	}
}
