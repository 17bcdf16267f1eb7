/*
 * Flies a collected hidden item along a quadratic Bezier curve and reports its arrival to
 * HiddenView. SetType shows only the child objects of the matching named group. Init builds the
 * curve and arms Update, which moves the item each frame until the curve parameter reaches 1. At
 * that point the static objectsAreComing counter drops by one, the object deactivates and
 * _hiddenView.OnItemFlyCompleted receives the type. Disabling the object disarms it until the next
 * Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class HiddenCollectedItemController : MonoBehaviour {

    [System.Serializable]
    public class HiddenItemType
    {
        public string name;
        public GameObject[] items;
    }

    public Animation _animationController;
    public HiddenView _hiddenView;

    public HiddenItemType[] items;

    Vector3 _startPosition, _endPosition;

    BezierQuad bezier;

    /// <summary>
    /// Static, so it is shared by every instance and decremented once per arrival.
    /// </summary>
    public static int objectsAreComing = 0;

    string currentType;
    bool isInited;
    bool _isBezier;

    public float totalTime;

    float timeCounter;

    public GameObject prefabTMP;

    public void SetType(string type)
    {
        currentType = type;
        // Groups whose name equals the type are activated and all others deactivated; a type that
        // matches no group hides every group.
        foreach (var item in items)
        {
            var flag = item.name == type;
            foreach (var i in item.items)
                i.SetActive(flag);
        }
    }

   private float _realTotalTime;

    void OnDisable()
    {
        isInited = false;
    }

    public void Init(Vector3 startPosition, Vector3 endPosition, string type, bool isBezier = true)
    {
        _isBezier = isBezier;
        isInited = true;

        timeCounter = 0.0f;

        _realTotalTime = totalTime * (!isBezier? 0.5f : 1.0f);

        _endPosition = endPosition;
        bezier = new BezierQuad();

        MakeBezier(startPosition, endPosition);
    }

    private void MakeBezier(Vector3 startPosition, Vector3 endPosition)
    {
        var vector = (endPosition - startPosition);
        var angle = Mathf.Atan2(vector.y, vector.x);

        // The control point sits 3 units from the midpoint at a right angle. For example, from
        // (0,0) to (0,4) the angle π/2 becomes π, giving a control point of (-3,2). An angle of
        // exactly 0 or ±π matches no branch, so the offset runs along the line. With isBezier
        // false, the offset is zero and the path is straight.
        var S = startPosition + (endPosition - startPosition) / 2;

        var angle1 = angle;
        if (angle < 0 && angle >= -Mathf.PI / 2) angle1 += Mathf.PI / 2;
        else
        if (angle < -Mathf.PI / 2 && angle > -Mathf.PI) angle1 -= Mathf.PI / 2;
        else
        if (angle > 0 && angle <= Mathf.PI / 2) angle1 += Mathf.PI / 2;
        else
        if (angle > Mathf.PI / 2 && angle < Mathf.PI) angle1 -= Mathf.PI / 2;

        var dx = Mathf.Cos(angle1) * 3.0f;
        var dy = Mathf.Sin(angle1) * 3.0f;
        var v = _isBezier? new Vector3(dx, dy) : Vector3.zero;
        var M = S + v;
        bezier.Init(startPosition, M, endPosition);
    }

    void Update()
    {
        if (!isInited)
            return;

        MoveOnBezier();
    }

    private void MoveUp()
    {
        timeCounter += Time.deltaTime;
        var t = timeCounter / totalTime;
        var v = Vector3.Lerp(_startPosition, _endPosition, t);
        transform.position = v;
        if (t >= 2f)
        {
            gameObject.SetActive(false);
        }
    }

    private void MoveOnBezier()
    {
        timeCounter += Time.deltaTime;
        // Progress is measured against totalTime; for example, a totalTime of 1.5 finishes after
        // 1.5 seconds.
        var t = timeCounter / totalTime;

        var v = bezier.Eval(t);
        transform.position = v;
        if (t >= 1f)
        {
            Destroy();
        }
    }

    private void Destroy()
    {
        objectsAreComing--;
        gameObject.SetActive(false);
        _hiddenView.OnItemFlyCompleted(currentType);
    }
    
    public void StartAnimation(bool show = true, bool reward = false)
    {
        if (reward == false)
        {
            _animationController.Play(show == false ? "hide_item" : "show_item");
        }
        else
        {
            _animationController.Play(show == false ? "itm_collectOut" : "itm_collectIn");
        }
    }

    private class BezierQuad
    {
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
            // p = (1-t)(1-t)*P0 + 2*(1-t)*t*P1 + t*t*P2
            return new Vector3
            {
                x = (1 - time) * (1 - time) * coordinates[0].x + 2 * (1 - time) * time * coordinates[1].x + time * time * coordinates[2].x,
                y = (1 - time) * (1 - time) * coordinates[0].y + 2 * (1 - time) * time * coordinates[1].y + time * time * coordinates[2].y
            };
        }
    }
}
