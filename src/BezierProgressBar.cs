using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif




[ExecuteInEditMode]
public class BezierProgressBar : MonoBehaviour
{
    
    [HideInInspector]
    public Vector2 p0 = Vector2.right * 0;
    [HideInInspector]
    public Vector2 p1 = Vector2.right * 1;
    [HideInInspector]
    public Vector2 p2 = Vector2.right * 2;
    [HideInInspector]
    public Vector2 p3 = Vector2.right * 3;

    public Transform FixTransform;
    public Vector3 fixDelta;
    [HideInInspector]
    public bool isFixed = false;
    [HideInInspector]
    public int elementNumber = 10;
    [HideInInspector]
    public float textureRepeatWidth = 33;
    [HideInInspector]
    public float textureRepeatHeight = 33;
    [HideInInspector]
    public float segmentHeight = 10;

    [HideInInspector]
    public Vector2 worldP0;
    [HideInInspector]
    public Vector2 worldP1;
    [HideInInspector]
    public Vector2 worldP2;
    [HideInInspector]
    public Vector2 worldP3;



    [NonSerialized]
    public Vector2[] meshVertices;

    [HideInInspector]
    public MeshFilter meshFilter;
    [HideInInspector]
    public Mesh mesh;

    [NonSerialized]
    public Vector2[] physicsVertices;
    [NonSerialized]
    public Vector2[] groundVertices;
    [HideInInspector]
    public string sortingLayer;

    [HideInInspector]
    public int sortingOrder;



    [HideInInspector]
    [Range(0.01f, 1f)]
    public float percent = 1;
    [HideInInspector]
    public float progress
    {
        get
        {
            return percent;
        }
        set
        {
            percent = value;
            calculateMesh();
        }
    }

    



    void Start()
    {
        calculateMesh();
        GetComponent<Renderer>().sortingLayerName = sortingLayer;
        GetComponent<Renderer>().sortingOrder = sortingOrder;




    }
#pragma warning disable
    void Awake()
    {
        if (!Application.isPlaying)
        {
            meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
                meshFilter.mesh = new Mesh();

            if (GetComponent<Renderer>() == null)
            {
                gameObject.AddComponent<MeshRenderer>();
            }
        }
        calculateMesh();
    }

    void LateUpdate()
    {
        if (isFixed && FixTransform != null)
        {
            transform.position = FixTransform.position - fixDelta;
        }
    }

    public void calculateMesh()
    {
        meshFilter = gameObject.GetComponent<MeshFilter>();
        if (meshFilter == null)
            meshFilter = gameObject.AddComponent<MeshFilter>();
        mesh = meshFilter.sharedMesh;
        if (mesh == null)
        {
            meshFilter.mesh = new Mesh();
            mesh = meshFilter.sharedMesh;
        }
        mesh.Clear();

        
        physicsVertices = calculatePhysicVertices(p3, p2, p1, p0, elementNumber);
        groundVertices = new Vector2[physicsVertices.Length];
        for (int i = 0; i < groundVertices.Length; i++)
        {
            Vector3 groundVec = physicsVertices[i];
            if (i < groundVertices.Length - 1)
            {
                //for others
                Vector3 nextVec = (physicsVertices[i] - physicsVertices[i + 1]).normalized;
                nextVec = Quaternion.AngleAxis(90, Vector3.forward) * nextVec;
                groundVec = groundVec + (nextVec * segmentHeight);
            }
            else
            {
                //for last
                Vector3 preVec = (physicsVertices[i] - physicsVertices[i - 1]).normalized;
                preVec = Quaternion.AngleAxis(-90, Vector3.forward) * preVec;
                groundVec = groundVec + (preVec * segmentHeight);
            }
            groundVertices[i] = groundVec;
        }
        UpdateMesh();
    }

    public void UpdateMesh()
    {

        Vector3[] meshVertices = new Vector3[physicsVertices.Length * 2];
        int meshVerticesI = 0;
        int index = 0;
        for (index = 0; index < physicsVertices.Length; index++)
        {
            meshVertices[meshVerticesI++] = (Vector3)physicsVertices[index] - transform.position;
            meshVertices[meshVerticesI++] = (Vector3)groundVertices[index] - transform.position;
        }
        mesh.vertices = meshVertices;

        //triangles
        int[] triangles = new int[meshVertices.Length * 3];
        int triI = 0;
        for (int i = 0; i < meshVertices.Length - 2; i += 2)
        {
            triangles[triI++] = (i);
            triangles[triI++] = i + 3;
            triangles[triI++] = i + 1;

            triangles[triI++] = (i);
            triangles[triI++] = (i + 2);
            triangles[triI++] = (i + 3);
        }
        mesh.triangles = triangles;
        CalculateUVs();
    }


    public void CalculateUVs()
    {
        int textureWith = (int)GetComponent<Renderer>().sharedMaterial.mainTexture.width;
        int textureHeight = (int)GetComponent<Renderer>().sharedMaterial.mainTexture.height;

        float bezierWit = Mathf.Abs(p3.x - p0.x);
        Vector2[] uvs = new Vector2[mesh.vertices.Length];
        bool odd = true;
        textureRepeatHeight = 1;
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            float y = odd ? 0 : -textureRepeatHeight;
            float x = (mesh.vertices[i].x);
            odd = !odd;
            uvs[i] = new Vector2(x, y);
        }
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    private Vector2[] calculatePhysicVertices(Vector2 pP1, Vector2 pP2, Vector2 pP3, Vector2 pP4, int pElementNumber)
    {
        //fix position
        pP1 += new Vector2(transform.position.x, transform.position.y);
        pP2 += new Vector2(transform.position.x, transform.position.y);
        pP3 += new Vector2(transform.position.x, transform.position.y);
        pP4 += new Vector2(transform.position.x, transform.position.y);


        Vector2[] outVer = new Vector2[pElementNumber + 2];

        float bezierWit = Mathf.Abs(pP4.x - pP1.x);
        float step = bezierWit / pElementNumber;
        Vector2 lastPoint = pP1;
        for (int i = 0; i <= pElementNumber + 1; i++)
        {
            outVer[i] = lastPoint;
            lastPoint = getBezierCoordinates(pP1, pP2, pP3, pP4, percent * (i * step) / bezierWit);
        }

        return outVer;
    }
    public Vector2 GetLastPoint()
    {
        Vector2 p1 = transform.TransformPoint(mesh.vertices[mesh.vertices.Length - 1]);
        Vector2 p2 = transform.TransformPoint(mesh.vertices[mesh.vertices.Length - 2]);
        Vector2 pOut = new Vector2((p1.x + p2.x) / 2, (p1.y + p2.y) / 2);
        return pOut;
    }

    public float GetAngleOfLastPoint()
    {
        Vector2 v1 = getBezierCoordinates(p3.x, p3.y, p2.x, p2.y, p1.x, p1.y, p0.x, p0.y, percent + 0.05f);
        Vector2 v2 = getBezierCoordinates(p3.x, p3.y, p2.x, p2.y, p1.x, p1.y, p0.x, p0.y, percent);
        Vector2 v3 = (v1 - v2).normalized;
        if (v3.y < 0)
        {
            return -Vector2.Angle(v3, Vector2.right);
        }
        else
        {
            return Vector2.Angle(v3, Vector2.right);
        }
    }

    /*! Returns the point on a cubic bezier with 4 control points at the given fraction */
    private Vector2 getBezierCoordinates(Vector2 pP1, Vector2 pP2, Vector2 pP3, Vector2 pP4, float pPercentages)
    {
        return getBezierCoordinates(pP1.x, pP1.y, pP2.x, pP2.y, pP3.x, pP3.y, pP4.x, pP4.y, pPercentages);
    }
    /*! Returns the point on a cubic bezier at the given fraction, taking the 4 control points as 8 floats */
    private Vector2 getBezierCoordinates(float pX1, float pY1, float pX2, float pY2, float pX3, float pY3, float pX4, float pY4, float pPercentages)
    {

        //The Bezier formula
        float ax = pPercentages;
        float ay = 1 - ax;
        float x1 = ax * ax;
        float x2 = ay * ay;
        float x3 = x2 * ay;
        float x4 = x1 * ax;
        float x5 = 3.0f * x2 * ax;
        float x6 = 3.0f * ay * x1;


        float x = x3 * pX1 + x5 * pX2 + x6 * pX3 + x4 * pX4;
        float y = x3 * pY1 + x5 * pY2 + x6 * pY3 + x4 * pY4;

        return new Vector2(x, y);
    }








}
