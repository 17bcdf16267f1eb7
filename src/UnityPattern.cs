/*
 * Measures a pattern built from EasyHill2DNode children by its horizontal extent. leftPosition and
 * rightPosition scan those children on first read and cache the result. Awake reads both to fill
 * size and takes the GameObject's name as PatternName. ExecuteInEditMode makes Awake run in the
 * editor as well.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UnityPattern : MonoBehaviour 
{
    [HideInInspector]
    public string PatternName = string.Empty;

    [HideInInspector]
    public List<string> RandomPatternNames = new List<string>();

    [HideInInspector]
    public bool isRandom;

    void Awake()
    {
        PatternName = gameObject.name;
        size = rightPosition - leftPosition;
    }

    /// <summary>
    /// Null until a node is found. Once set it is never recomputed, so children added later do not
    /// move it.
    /// </summary>
    Vector2? p_leftPosition;
    public Vector2 leftPosition
    {
        get
        {
            if (p_leftPosition == null)
            {
                EasyHill2DNode[] nodes = gameObject.GetComponentsInChildren<EasyHill2DNode>();
                if (nodes.Length > 0)
                {
                    // Starts from the first node's end point (position plus p3), and any node
                    // whose own position lies further left replaces it with that position. With
                    // nodes at x 0 (p3.x 10) and x 10 (p3.x 5), the start is 10 and the first node
                    // lowers it to 0.
                    p_leftPosition = nodes[0].transform.position + new Vector3(nodes[0].p3.x, nodes[0].p3.y);
                    foreach (EasyHill2DNode node in nodes)
                    {
                        if (node.transform.position.x < p_leftPosition.Value.x)
                            p_leftPosition = node.transform.position;
                    }
                }
            }

            // When there are no nodes nothing is cached, so every read rescans and, unless
            // isRandom is set, logs an error before returning zero.
            if (p_leftPosition != null)
                return p_leftPosition.Value;

            if (!isRandom)
            {
                Debug.LogError("Can't find left position of pattern: " + gameObject.name);
            }

            return Vector2.zero;
        }
        private set { p_leftPosition = value; }
    }

    Vector2? p_rightPosition;
    public Vector2 rightPosition
    {
        get
        {
            if (p_rightPosition == null)
            {
                EasyHill2DNode[] nodes = gameObject.GetComponentsInChildren<EasyHill2DNode>();
                if (nodes.Length > 0)
                {
                    p_rightPosition = nodes[0].transform.position + new Vector3(nodes[0].p3.x, nodes[0].p3.y);
                    foreach (EasyHill2DNode node in nodes)
                    {
                        // The rightmost end point, position plus p3, wins. In the example above
                        // the second node gives 15, which makes size.x 15.
                        if (node.transform.position.x + node.p3.x > p_rightPosition.Value.x)
                            p_rightPosition = node.transform.position + new Vector3(node.p3.x, node.p3.y);
                    }
                }
            }

            if (p_rightPosition != null)
                return p_rightPosition.Value;

            if (!isRandom)
            {
                Debug.LogError("Can't find right position of pattern: " + gameObject.name);
            }

            return Vector2.zero;
        }
        private set { p_rightPosition = value; }
    }
    [HideInInspector]
    public Vector2 size;
}
