/*
 * Draws a straight beam between two transforms, plus a sine wave along it that scrolls each frame.
 * OnEnable finds objects named "A" and "B" and hands them to Setup, which must run before Update
 * reads the endpoints.
 */
using UnityEngine;

public class LaserWeapon : MonoBehaviour 
{
	public LineRenderer sinusLine;
	public LineRenderer line;
	public Transform lineTransform;
	private int coof = 0;

	public int countOfPoints = 100;

	public int delimer = 250;
	public int difference = 1;
	public float coofI = 25;  
	public float coofTmpCoof = 50; 
    public float width = 0.2f;

	private Transform _startPoint;
	private Transform _endPoint;

	void OnEnable()
	{
		Transform a = GameObject.Find ("A").transform;
		Transform b = GameObject.Find ("B").transform;

		Setup (a, b);
	}

	public void Setup(Transform a,Transform b)
	{
		_startPoint = a;
		_endPoint = b;

		line.SetWidth(0.1f, 0.1f);
	}

	public void Update()
	{
		line.SetPosition(0,_startPoint.position);
		line.SetPosition(1,_endPoint.position);

		UpdateSinusLine ();
	}

	private void UpdateSinusLine()
	{
		coof-=difference;
		// coof only decreases and C# % keeps the sign, so tmpCoof runs from 0 down to -(delimer-1)
		// and then wraps.
		int tmpCoof = coof % (delimer);

		Vector3 dir = _endPoint.position - _startPoint.position;
		float distance = dir.magnitude;
		float angle = Mathf.Atan2(dir.y,dir.x);

		sinusLine.SetVertexCount(countOfPoints);
		for(int j=0;j<countOfPoints;j++)
		{
			Vector3 p = Vector3.Lerp(_startPoint.position, _endPoint.position,(float)j/countOfPoints);
			// The phase is in degrees: coofI per vertex along the beam, plus a scroll of 50° per
			// frame with the default values.
			float y =  Mathf.Sin (((j*coofI + tmpCoof*coofTmpCoof) * Mathf.Deg2Rad))*width;
			// (-sin a, cos a) is the unit normal to the beam, so each vertex moves sideways by up
			// to width.
			Vector3 v = p + new Vector3 (-Mathf.Sin(angle), Mathf.Cos(angle)) * y;
			sinusLine.SetPosition(j, v);
		}
	}
}
