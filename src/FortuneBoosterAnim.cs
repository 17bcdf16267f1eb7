/*
 * Flies this object along a curved path from startItemTransform to itemBank each time it is
 * enabled, then resets and hides it. OnEnable caches the Animation and starts FlyToTarget, which
 * builds a quadratic Bézier through MakeBezier and samples it each frame over animTime seconds.
 * After the flight it waits for any playing Animation, snaps back to the start point and
 * deactivates the GameObject, so the next enable replays the flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FortuneBoosterAnim : MonoBehaviour
{
    public float animTime;
    public float offsetCoof;
    public Transform startItemTransform;
    public Transform itemBank;

    private Animation _anim;
    

    private void OnEnable()
    {
        _anim = GetComponent<Animation>();
        Init();
    }

    public void Init()
    {
        StartCoroutine(FlyToTarget());
    }

    IEnumerator FlyToTarget()
    {
		
        transform.position = startItemTransform.position;
		
        // Saved after the snap to the start, so the object ends back at startItemTransform once
        // hidden, ready for the next run.
        var target = transform.position;	
			

        BezierQuad bezier = new BezierQuad();
        MakeBezier(ref bezier, transform.position, itemBank.position);
		

        float t = 0.0f;
        float duration = animTime;

        while (t < duration)
        {
            t += Time.deltaTime;

            // Fraction of animTime elapsed; e.g. animTime 0.5 and t 0.25 gives u 0.5, the middle
            // of the curve.
            float u = t / duration;
            var value = bezier.Eval(u);

            transform.position = value;

            yield return 0;
        }

        // The null test lets objects without an Animation component skip this wait.
        while (_anim && _anim.isPlaying)
        {
            yield return 0;
        }

        transform.position = target;
		
        gameObject.SetActive(false);

    }

    private void MakeBezier(ref BezierQuad bezier, Vector3 startPosition, Vector3 endPosition)
    {
        // Example: start (0,0), end (4,0) gives angle 0, a perpendicular of π/2, midpoint (2,0)
        // and control point (2, offsetCoof).
        var direction = endPosition - startPosition;
        var angle = Mathf.Atan2(direction.y, direction.x);
        var anglePerpendicular = angle + Mathf.PI / 2;
        var point = startPosition + (endPosition - startPosition) / 2;
        var offsetPoint = point + new Vector3(Mathf.Cos(anglePerpendicular) * offsetCoof, Mathf.Sin(anglePerpendicular) * offsetCoof);
        bezier.Init(startPosition, offsetPoint, endPosition);
    }

    private class BezierQuad
    {
        /// <summary>
        /// Holds three points once Init has run; Eval reads indices 0 to 2, so Init must come
        /// first.
        /// </summary>
        public List<Vector3> coordinates = new List<Vector3>();

        public void Init(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            coordinates.Clear();
            coordinates.Add(p0);
            coordinates.Add(p1);
            coordinates.Add(p2);
        }

        public Vector3 Eval(float time)
        {
            // Quadratic Bézier (1-u)²P0 + 2(1-u)uP1 + u²P2 on x and y only; z stays 0.
            return new Vector3()
            {
                x = (1.0f - time) * (1.0f - time) * coordinates[0].x + 2.0f * (1.0f - time) * time * coordinates[1].x + time * time * coordinates[2].x,
                y = (1.0f - time) * (1.0f - time) * coordinates[0].y + 2.0f * (1.0f - time) * time * coordinates[1].y + time * time * coordinates[2].y
            };
        }
    }


}
