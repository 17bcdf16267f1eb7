using UnityEngine;

/// <summary>
/// One piece of ground: a cubic Bezier from the node's origin (p0) through p1 and p2 to p3, in
/// local space. The mesh is a strip of elementNumber quads hanging segmentHeight along the curve's
/// left normal, so a negative height fills the ground below the curve. With groundCollider the
/// curve is also the edge the car drives on.
/// </summary>
public class EasyHill2DNode : MonoBehaviour
{
    [HideInInspector]
    public Vector2 p1 = Vector2.right * 10;
    [HideInInspector]
    public Vector2 p2 = Vector2.right * 20;
    [HideInInspector]
    public Vector2 p3 = Vector2.right * 30;

    [HideInInspector]
    public int elementNumber = 10;
    [HideInInspector]
    public float segmentHeight = 10;

    public bool groundCollider = true;

    [System.NonSerialized]
    public Vector2[] physicsVertices;
    [System.NonSerialized]
    public Vector2[] groundVertices;

    public void calculateMesh()
    {
        physicsVertices = new Vector2[elementNumber + 1];
        groundVertices = new Vector2[elementNumber + 1];
        for (int i = 0; i <= elementNumber; i++)
        {
            physicsVertices[i] = getBezierCoordinates((float)i / elementNumber);
        }

        for (int i = 0; i <= elementNumber; i++)
        {
            // The normal of the last point is taken from the segment before it.
            Vector2 dir = i < elementNumber ? physicsVertices[i + 1] - physicsVertices[i] : physicsVertices[i] - physicsVertices[i - 1];
            Vector2 normal = new Vector2(-dir.y, dir.x).normalized;
            groundVertices[i] = physicsVertices[i] + normal * segmentHeight;
        }

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            Mesh mesh = meshFilter.sharedMesh;
            if (mesh == null)
            {
                meshFilter.mesh = new Mesh();
                mesh = meshFilter.sharedMesh;
            }
            mesh.Clear();

            Vector3[] vertices = new Vector3[physicsVertices.Length * 2];
            Vector2[] uvs = new Vector2[vertices.Length];
            for (int i = 0; i < physicsVertices.Length; i++)
            {
                vertices[i * 2] = physicsVertices[i];
                vertices[i * 2 + 1] = groundVertices[i];
                // The texture repeats along x once per segmentHeight, so its tiles stay square.
                uvs[i * 2] = new Vector2(physicsVertices[i].x / Mathf.Abs(segmentHeight), 1);
                uvs[i * 2 + 1] = new Vector2(physicsVertices[i].x / Mathf.Abs(segmentHeight), 0);
            }

            int[] triangles = new int[elementNumber * 6];
            int triI = 0;
            for (int i = 0; i < vertices.Length - 2; i += 2)
            {
                triangles[triI++] = i;
                triangles[triI++] = i + 3;
                triangles[triI++] = i + 1;

                triangles[triI++] = i;
                triangles[triI++] = i + 2;
                triangles[triI++] = i + 3;
            }

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }

        if (groundCollider)
        {
            EdgeCollider2D edge = GetComponent<EdgeCollider2D>();
            if (edge != null)
                edge.points = physicsVertices;
        }
    }

    /// <summary>
    /// Child hills (the decor strip laid over the ground) take this curve and are rebuilt on it.
    /// </summary>
    public void SnapChildren()
    {
        foreach (EasyHill2DNode child in GetComponentsInChildren<EasyHill2DNode>())
        {
            if (child == this)
                continue;

            child.transform.localPosition = Vector3.zero;
            child.p1 = p1;
            child.p2 = p2;
            child.p3 = p3;
            child.elementNumber = elementNumber;
            child.calculateMesh();
        }
    }

    /// <summary>
    /// Point on the curve at fraction t; p0 is the node's origin.
    /// </summary>
    private Vector2 getBezierCoordinates(float t)
    {
        float u = 1 - t;
        return 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
    }
}
